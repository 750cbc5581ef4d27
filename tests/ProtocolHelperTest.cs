using System.Text;
using NUnit.Framework;
using Pelvavik.AppServer.cOne.Cluster;

namespace Pelvavik.AppServer.cOne.Tests
{
    [TestFixture]
    public class ProtocolHelperTest
    {
        private readonly ProtocolHelper helper = new ProtocolHelper();

        private MulticastMessage Convert(string datagram)
        {
            return helper.ConvertInput(Encoding.ASCII.GetBytes(datagram));
        }

        [Test]
        public void HelloAndWelcomeAreConvertedWithTheSendersServerId()
        {
            MulticastMessage hello = Convert("Hello|http://localhost:8732/cOne/Registry");
            MulticastMessage welcome = Convert("Welcome|http://localhost:8732/cOne/Registry");

            Assert.IsInstanceOf<HelloIamNewMessage>(hello);
            Assert.AreEqual("http://localhost:8732/cOne/Registry", hello.ServerId);
            Assert.IsInstanceOf<GreetingsFromMeMessage>(welcome);
            Assert.AreEqual("http://localhost:8732/cOne/Registry", welcome.ServerId);
        }

        [Test]
        public void UnknownInputIsNotConverted()
        {
            // An unknown kind and a datagram without a bar both yield null rather than throwing.
            Assert.IsNull(Convert("Goodbye|http://localhost:8732/cOne/Registry"));
            Assert.IsNull(Convert("Hello"));
        }

        [Test]
        public void CreatedMessagesCarryThisServersRegistryUri()
        {
            Registry.Registry registry = new Registry.Registry();
            // The created messages carry this server's id, which the test expects from the
            // initialized registry at port 8731, unlike the 8732 of the hand-written datagrams.
            registry.Init();
            helper.ServiceRegistry = registry;

            // In this round trip, each created message is turned into bytes with ToByteArray and
            // parsed back.
            MulticastMessage hello = helper.ConvertInput(helper.CreateMessage(MessageType.Hello).ToByteArray());
            MulticastMessage welcome = helper.ConvertInput(helper.CreateMessage(MessageType.Welcome).ToByteArray());

            Assert.IsInstanceOf<HelloIamNewMessage>(hello);
            Assert.AreEqual("http://localhost:8731/cOne/Registry", hello.ServerId);
            Assert.IsInstanceOf<GreetingsFromMeMessage>(welcome);
            Assert.AreEqual("http://localhost:8731/cOne/Registry", welcome.ServerId);
            // MessageType.None has no message and gives null.
            Assert.IsNull(helper.CreateMessage(MessageType.None));
        }
    }
}
