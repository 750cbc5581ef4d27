/*
 * Deploys the sample components in process through DeploymentManager and checks the result in a
 * fresh Registry for each test. SetUp moves the current directory to the folder holding cOne's
 * assembly, and TearDown moves it back. The tests cover registration order, a cyclic pair of
 * descriptions written and deleted on the fly, a call chain traced through console output, one
 * component's lifecycle manager and Main2's description files.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ComponentB;
using NUnit.Framework;
using Pelvavik.AppServer.cOne.Deployment;
using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;
using Spring.Context;
using Spring.Context.Support;

namespace Pelvavik.AppServer.cOne.Tests
{
    /// <summary>
    /// Deploys the sample components ComponentA, B and C, whose description and spring files the
    /// build puts beside this folder's copy of cOne.exe, in process.
    /// </summary>
    [TestFixture]
    public class DeploymentTest
    {
        /// <summary>
        /// The contract here is the concrete class name ComponentB.SomeUser, not an interface.
        /// </summary>
        private readonly ServiceName someUserName = new ServiceName("SomeUser", "ComponentB", "ComponentB.SomeUser");
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(ComponentDescription));
        private string previousDirectory;
        private Registry.Registry registry;

        /// <summary>
        /// This is the directory of the assembly that defines DeploymentManager; because the cyclic
        /// descriptions written here make Deploy fail, deployment reads descriptions from this
        /// folder.
        /// </summary>
        private static string Folder
        {
            get { return Path.GetDirectoryName(typeof(DeploymentManager).Assembly.Location); }
        }

        [SetUp]
        public void SetUp()
        {
            previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Folder;
            registry = new Registry.Registry();
        }

        [TearDown]
        public void TearDown()
        {
            Environment.CurrentDirectory = previousDirectory;
        }

        private void Deploy()
        {
            new DeploymentManager { ServiceRegistry = registry }.Start();
        }

        /// <summary>
        /// Serializes the description to the file, replacing any existing file of that name.
        /// </summary>
        private void Describe(string file, ComponentDescription description)
        {
            using (TextWriter writer = new StreamWriter(file))
            {
                serializer.Serialize(writer, description);
            }
        }

        [Test]
        public void EveryDescribedComponentIsDeployedAfterItsDependenciesAndStarted()
        {
            Deploy();

            // ComponentB lists ComponentA and ComponentC as dependencies, so it must come last;
            // the expected order also puts C ahead of A.
            CollectionAssert.AreEqual(new[] { "ComponentC", "ComponentA", "ComponentB" },
                registry.GetRegisteredComponents().Select(c => c.Name).ToArray());
            CollectionAssert.AreEqual(new[] { "ComponentA", "ComponentC" },
                registry.GetRegisteredComponentsForName("ComponentB").Dependencies);
            Assert.AreEqual(ServiceState.Started, ((IService)registry.GetService(someUserName)).CurrentServiceState);
        }

        [Test]
        public void ACyclicDependencyStopsTheStart()
        {
            // Both files go into Folder so that Deploy finds them beside the sample descriptions.
            string[] files = { Path.Combine(Folder, "CycleX-description.xml"), Path.Combine(Folder, "CycleY-description.xml") };
            Describe(files[0], new ComponentDescription { Name = "CycleX", Dependencies = new[] { "CycleY" } });
            Describe(files[1], new ComponentDescription { Name = "CycleY", Dependencies = new[] { "CycleX" } });
            try
            {
                Assert.Throws<CyclicDependencyException>(Deploy);
                // Nothing may be registered after the failure, and that includes the three sample
                // components.
                Assert.IsEmpty(registry.GetRegisteredComponents());
            }
            finally
            {
                // The files are deleted in finally, since a leftover cycle would make every later
                // Deploy from this folder throw.
                Array.ForEach(files, File.Delete);
            }
        }

        [Test]
        public void SomeUserCallsThroughComponentAToComponentC()
        {
            Deploy();
            SomeUser someUser = (SomeUser)registry.GetService(someUserName);
            // The components report their calls on the console, so output is captured here, and
            // the old writer is restored even when the assertion fails.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.AreEqual("ready", someUser.DoingDoing("stuff"));
            }
            finally
            {
                Console.SetOut(console);
            }

            StringAssert.Contains("Called ComponentA.WillUse(Hallo)", output.ToString());
            // \d+ accepts any number in the business object, whose value is not fixed.
            StringAssert.IsMatch(@"Called ComponentC\.DoStuff\(SomeBusinessObject\(test, \d+\)\)", output.ToString());
            StringAssert.IsMatch(@"DoneStuff->SomeBusinessObject\(test, \d+\)", output.ToString());
        }

        [Test]
        public void TheLifecycleManagerDrivesTheComponentsObjectsButNotTheProxies()
        {
            // The config is opened by a relative name, so it resolves in the directory SetUp
            // chose. All objects are built on load, so the proxy receives the test's registry only
            // afterwards, though still before the manager runs.
            IApplicationContext context = new XmlApplicationContext("ComponentA-spring.config");
            ((RegistryProxy)context["ServiceRegistryProxy"]).ServiceRegistry = registry;
            // ComponentA must be known to the registry before Start, which registers WillUse under
            // that component.
            registry.RegisterComponent(new ComponentInformation("ComponentA"));
            ServiceLifecycleManager manager = (ServiceLifecycleManager)context["ServiceLifecycleManager"];
            IService willUse = (IService)context["WillUse"];

            manager.Init();
            Assert.AreEqual(ServiceState.Initialized, willUse.CurrentServiceState);
            manager.Start();
            Assert.AreEqual(ServiceState.Started, willUse.CurrentServiceState);
            Assert.AreSame(willUse, registry.GetService(willUse.Name));

            // Closing the channel stops the context's objects, including the registry performer.
            manager.ChannelClosed(this, EventArgs.Empty);
            Assert.AreEqual(ServiceState.Stopped, willUse.CurrentServiceState);
            Assert.AreEqual(ServiceState.Stopped, ((IService)context["ServiceRegistryPerformer"]).CurrentServiceState);
        }

        [Test]
        public void Main2WritesTheFourSampleDescriptions()
        {
            // Builds a random temp root with a/b/c three levels down and one Service*Contract
            // folder per letter; Main2 runs from a/b/c and is expected to write into the root's
            // Service folders.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "a", "b", "c"));
            foreach (string letter in new[] { "A", "B", "C", "D" })
            {
                Directory.CreateDirectory(Path.Combine(root, "Service" + letter + "Contract"));
            }
            Environment.CurrentDirectory = Path.Combine(root, "a", "b", "c");

            DeploymentManager.Main2(null);

            foreach (string letter in new[] { "a", "c", "d" })
            {
                Assert.IsTrue(File.Exists(Path.Combine(root, "Service" + letter.ToUpper() + "Contract", "component" + letter + "-description.xml")));
            }
            using (TextReader reader = File.OpenText(Path.Combine(root, "ServiceBContract", "componentb-description.xml")))
            {
                // Reads B back with the same serializer to check its name and its two
                // dependencies.
                ComponentDescription b = (ComponentDescription)serializer.Deserialize(reader);
                Assert.AreEqual("ComponentB", b.Name);
                CollectionAssert.AreEqual(new[] { "ComponentA", "ComponentC" }, b.Dependencies);
            }
            Directory.Delete(root, true);
        }
    }
}
