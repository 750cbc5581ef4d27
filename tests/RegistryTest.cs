using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Tests
{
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

            Assert.AreSame(doStuff, registry.GetService(new ServiceName("Other", "ComponentC", "ComponentC.IDoStuff")));
            Assert.AreSame(registry.GetRegisteredComponentsForName("ComponentC"), registry.GetComponentForService(doStuffName));
            CollectionAssert.AreEqual(new[] { "ComponentC" }, registry.GetRegisteredComponents().Select(c => c.Name).ToArray());

            registry.UnregisterComponent("ComponentC");
            Assert.IsEmpty(registry.GetRegisteredComponents());
        }

        [Test]
        public void ASecondComponentOfOneNameFails()
        {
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
            Assert.Throws<KeyNotFoundException>(() => registry.GetRegisteredComponentsForName("ComponentA"));
        }

        [Test]
        public void AContractThatNoServiceOfTheComponentHasFails()
        {
            registry.RegisterService(doStuffName, new object());

            Assert.Throws<InvalidOperationException>(
                () => registry.GetService(new ServiceName("DoStuff", "ComponentC", "ComponentA.IWillUse")));
        }
    }
}
