/*
 * Runs inside the server through the AbstractIntegrationTest base. Each test fetches a ComponentB
 * service from the inherited Registry by name, component and contract, casts it to the type it is
 * used as, and checks the string that one business call returns.
 */
using ComponentB;
using NUnit.Framework;
using Pelvavik.AppServer.cOne.IntegrationTest;
using Pelvavik.AppServer.cOne.Service;

namespace IntegrationExample
{
    [TestFixture]
    public class ComponentBIntegrationTest : AbstractIntegrationTest
    {
        [Test]
        public void SomeUserRunsTheChainThroughComponentAToComponentC()
        {
            SomeUser someUser = (SomeUser)Registry.GetService(
                new ServiceName("SomeUser", "ComponentB", "ComponentB.SomeUser"));

            Assert.AreEqual("ready", someUser.DoingDoing("integration"));
        }

        [Test]
        public void ConsumerPerformsItsAction()
        {
            IConsumer consumer = (IConsumer)Registry.GetService(
                new ServiceName("Consumer", "ComponentB", "ComponentB.IConsumer"));

            Assert.AreEqual("performed", consumer.PerformAction("integration"));
        }
    }
}
