/*
 * Tests the Registry: components registered by name, services registered under a component and
 * found by component and contract, and the exceptions for duplicates and unknown names. It also
 * checks consistent reads while another thread adds and removes components, and proxies that
 * forward business calls but answer lifecycle calls themselves. Each test starts from a new
 * Registry holding only ComponentC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Tests
{
    /// <summary>
    /// IJobs extends only ILifecycleAware, so a proxy of it exposes the business and lifecycle
    /// methods but not IService.
    /// </summary>
    public interface IJobs : ILifecycleAware
    {
        string StartJob(string job);
    }

    public class Jobs : AbstractService, IJobs
    {
        public string StartJob(string job)
        {
            return "started " + job;
        }
    }

    [TestFixture]
    public class RegistryTest
    {
        private readonly ServiceName doStuffName = new ServiceName("DoStuff", "ComponentC", "ComponentC.IDoStuff");
        private readonly ServiceName willUseName = new ServiceName("WillUse", "ComponentA", "ComponentA.IWillUse");
        private Registry.Registry registry;

        [SetUp]
        public void SetUp()
        {
            registry = new Registry.Registry();
            registry.RegisterComponent(new ComponentInformation("ComponentC", true, null));
        }

        [Test]
        public void ServicesAreRegisteredFoundByContractAndUnregisteredWithTheirComponent()
        {
            object doStuff = new object();
            registry.RegisterService(doStuffName, doStuff);

            // A different Name with the same component and contract still finds the object, so the
            // lookup ignores the Name part.
            Assert.AreSame(doStuff, registry.GetService(new ServiceName("Other", "ComponentC", "ComponentC.IDoStuff")));
            // Both calls return one and the same ComponentInformation instance.
            Assert.AreSame(registry.GetRegisteredComponentsForName("ComponentC"), registry.GetComponentForService(doStuffName));
            CollectionAssert.AreEqual(new[] { "ComponentC" }, registry.GetRegisteredComponents().Select(c => c.Name).ToArray());

            registry.UnregisterComponent("ComponentC");
            Assert.IsEmpty(registry.GetRegisteredComponents());
        }

        [Test]
        public void ASecondComponentOfOneNameFails()
        {
            // Assert.Throws demands the exact type, so the registry throws System.Exception
            // itself, not a subclass.
            Assert.Throws<Exception>(() => registry.RegisterComponent(new ComponentInformation("ComponentC")));
        }

        [Test]
        public void AServiceOfAnUnknownComponentFails()
        {
            Assert.Throws<Exception>(() => registry.RegisterService(willUseName, new object()));
        }

        [Test]
        public void AnUnknownComponentFails()
        {
            Assert.Throws<Exception>(() => registry.UnregisterComponent("ComponentA"));
            Assert.Throws<Exception>(() => registry.GetService(willUseName));
            Assert.Throws<Exception>(() => registry.GetComponentForService(willUseName));
            // Unlike the other lookups, this one throws KeyNotFoundException for an unknown name.
            Assert.Throws<KeyNotFoundException>(() => registry.GetRegisteredComponentsForName("ComponentA"));
        }

        [Test, Timeout(60000)]
        public void RemoteQueriesWhileComponentsComeAndGoSeeAConsistentRegistry()
        {
            // The query thread sets this, because an assertion failing off the test thread would
            // not be reported as this test's failure.
            Exception failure = null;
            Thread queries = new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 20000; i++)
                    {
                        Assert.IsTrue(registry.GetRegisteredComponents().All(c => c != null));
                        Assert.AreEqual("ComponentC", registry.GetRegisteredComponentsForName("ComponentC").Name);
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            queries.Start();
            // Runs until the query thread finishes. Step i registers Component i and removes
            // Component i-1, so besides ComponentC at most two such components exist at once; for
            // example, step 1 adds Component1 and removes Component0.
            for (int i = 0; queries.IsAlive; i++)
            {
                registry.RegisterComponent(new ComponentInformation("Component" + i));
                if (i > 0)
                {
                    registry.UnregisterComponent("Component" + (i - 1));
                }
            }
            Assert.IsNull(failure, failure == null ? null : failure.ToString());
        }

        [Test]
        public void ProxiesForwardEveryBusinessCallAndSkipTheLifecycleWithAResult()
        {
            // The contract is the interface's full name, Pelvavik.AppServer.cOne.Tests.IJobs.
            ServiceName jobsName = new ServiceName("Jobs", "ComponentC", typeof(IJobs).FullName);
            Jobs target = new Jobs();
            registry.RegisterService(jobsName, target);
            IJobs jobs = ServiceProxyFactory.CreateServiceProxy<IJobs>(new ServiceProxy(jobsName) { ServiceRegistry = registry });
            IRegistry registryProxy = ServiceRegistryProxyFactory.CreateServiceProxy<IRegistry>(new RegistryProxy { ServiceRegistry = registry });

            Assert.AreEqual("started nightly", jobs.StartJob("nightly"));
            Assert.IsTrue(jobs.Init());
            Assert.IsTrue(jobs.Start());
            // Init and Start returned true, yet the target is still Stopped, so the proxy answered
            // them without reaching the target.
            Assert.AreEqual(ServiceState.Stopped, target.CurrentServiceState);

            Assert.IsTrue(registryProxy.Init());
            Assert.IsTrue(registryProxy.Stop());
            // SetUp never initialized the registry, so it is Stopped here whether or not the calls
            // reached it; the business call GetService does reach it and returns the registered
            // object.
            Assert.AreEqual(ServiceState.Stopped, registry.CurrentServiceState);
            Assert.AreSame(target, registryProxy.GetService(jobsName));
        }

        [Test]
        public void AContractThatNoServiceOfTheComponentHasFails()
        {
            registry.RegisterService(doStuffName, new object());

            // A known component without that contract gives InvalidOperationException, not the
            // plain Exception of an unknown component.
            Assert.Throws<InvalidOperationException>(
                () => registry.GetService(new ServiceName("DoStuff", "ComponentC", "ComponentA.IWillUse")));
        }
    }
}
