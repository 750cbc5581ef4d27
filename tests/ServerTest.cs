/*
 * Starts cOne from fresh copies of bin/ in the ways its users do: console mode, under
 * mono-service, through installutil, as a SOAP registry, as two clustered servers and with an
 * example's assemblies added. Each test checks what the processes print, their exit codes or the
 * registry's replies, waiting for a known line before probing. Every ServerProcess sits in a using
 * block, so a server still running when a test fails is killed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using NUnit.Framework;

namespace Pelvavik.AppServer.cOne.Tests
{
    /// <summary>
    /// Starts cOne from a copy of bin/ the ways its users do. Run inside a private network namespace
    /// (test.sh), as the Cluster component of bin/ multicasts.
    /// </summary>
    [TestFixture]
    public class ServerTest
    {
        /// <summary>
        /// Console mode prints this once startup has finished, so tests wait for it before reading
        /// other lines or calling the registry.
        /// </summary>
        private const string Up = "cOne AppServer up and running...";
        private const string RegistryUrl = "http://localhost:8731/cOne/Registry";

        private static ServerProcess StartConsoleMode(string folder)
        {
            return new ServerProcess(folder, "mono", "cOne.exe console");
        }

        /// <summary>
        /// Posts a SOAP 1.1 envelope and returns the raw reply XML. The operation name is both the
        /// body element and the end of the SOAPAction header, and the parameters are inserted as
        /// they are, so callers must pass well-formed XML. A non-success HTTP status makes
        /// UploadString throw.
        /// </summary>
        private static string Soap(string operation, string parameters)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"http://tempuri.org/IRegistry/" + operation + "\"";
                return client.UploadString(RegistryUrl,
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation +
                    " xmlns=\"http://tempuri.org/\">" + parameters + "</" + operation + "></s:Body></s:Envelope>");
            }
        }

        [Test]
        public void ConsoleModeStartsEveryCoreServiceDeploysAndStopsOnEnter()
        {
            using (ServerProcess server = StartConsoleMode(ServerProcess.CopyOfBin()))
            {
                // Passing Output as the message makes a failing assertion show everything the
                // server printed.
                Assert.IsTrue(server.WaitFor(Up), server.Output);
                StringAssert.Contains("The registry service host url=" + RegistryUrl, server.Output);
                StringAssert.Contains("Registered service [DeploymentManager:", server.Output);
                StringAssert.Contains("Component [ComponentB]: autostart enabled", server.Output);
                StringAssert.Contains("Registered service [SomeUser:", server.Output);

                // Console mode stops on a line of input and must exit with code 0.
                server.PressEnter();
                Assert.IsTrue(server.WaitForExit(), server.Output);
                Assert.AreEqual(0, server.ExitCode, server.Output);
            }
        }

        private static bool HandlesSigterm(int pid)
        {
            // The SigCgt line of /proc/<pid>/status is a hex mask of caught signals, with bit n-1
            // for signal n, so bit 14 is SIGTERM (15). First throws if the line is absent.
            string caught = File.ReadAllLines("/proc/" + pid + "/status").First(line => line.StartsWith("SigCgt:"));
            return (Convert.ToUInt64(caught.Substring("SigCgt:".Length).Trim(), 16) & (1UL << 14)) != 0;
        }

        [Test]
        public void ServiceModeStartsUnderMonoServiceAndStopsOnSigterm()
        {
            string folder = ServerProcess.CopyOfBin();
            using (ServerProcess service = new ServerProcess(folder, "mono-service",
                "--debug -l:" + Path.Combine(folder, "cOne.lock") + " cOne.exe"))
            {
                Assert.IsTrue(service.WaitFor("Component [ComponentB]: autostart enabled"), service.Output);
                // mono-service handles SIGTERM once OnStart has returned; a signal before that just ends it.
                for (int tries = 0; !HandlesSigterm(service.Id) && tries < 300; tries++)
                {
                    // At most 300 polls of 100 ms, about 30 seconds; if SIGTERM never appears, the
                    // signal is still sent and the assertions below report the outcome.
                    Thread.Sleep(100);
                }

                // The signal is sent by running the kill program as its own process, which is
                // waited for before checking the service.
                using (ServerProcess kill = new ServerProcess(folder, "kill", "-TERM " + service.Id))
                {
                    kill.WaitForExit();
                }
                Assert.IsTrue(service.WaitForExit(), service.Output);
                Assert.AreEqual(0, service.ExitCode, service.Output);
            }
        }

        [Test]
        public void InstallUtilRunsTheProjectInstaller()
        {
            // The installutil path is fixed to the 4.5 profile under /usr/lib/mono.
            using (ServerProcess installer = new ServerProcess(ServerProcess.CopyOfBin(), "mono",
                "/usr/lib/mono/4.5/installutil.exe cOne.exe"))
            {
                Assert.IsTrue(installer.WaitForExit(), installer.Output);
                Assert.AreEqual(0, installer.ExitCode, installer.Output);
                // This text in the output shows that the installer's commit step ran.
                StringAssert.Contains("OnCommitted", installer.Output);
            }
        }

        [Test]
        public void TheRegistryAnswersSoapClientsWithTheDeployedComponents()
        {
            using (ServerProcess server = StartConsoleMode(ServerProcess.CopyOfBin()))
            {
                Assert.IsTrue(server.WaitFor(Up), server.Output);

                string all = Soap("GetRegisteredComponents", "");
                string componentB = Soap("GetRegisteredComponentsForName", "<componentName>ComponentB</componentName>");

                // The unfiltered reply must name all four components.
                foreach (string name in new[] { "Infrastructure", "ComponentA", "ComponentB", "ComponentC" })
                {
                    StringAssert.Contains("Name>" + name + "</", all);
                }
                // The filtered reply names ComponentB, lists ComponentA in a string element, and
                // must not name ComponentC.
                StringAssert.Contains("Name>ComponentB</", componentB);
                StringAssert.Contains("string>ComponentA</", componentB);
                StringAssert.DoesNotContain("Name>ComponentC</", componentB);
            }
        }

        [Test]
        public void TwoServersFindEachOtherAndNoticeWhenOneGoesSilent()
        {
            string second = ServerProcess.CopyOfBin();
            string config = Path.Combine(second, "cOne.exe.config");
            // The second copy's registry is moved from port 8731 to 8732 so both servers can run
            // side by side, and each must then see the other's URL in a cluster/new topic.
            File.WriteAllText(config, File.ReadAllText(config).Replace("localhost:8731", "localhost:8732"));

            using (ServerProcess one = StartConsoleMode(ServerProcess.CopyOfBin()))
            using (ServerProcess two = StartConsoleMode(second))
            {
                Assert.IsTrue(one.WaitFor("topic:/infrastructure/cluster/new http://localhost:8732/cOne/Registry"), one.Output);
                Assert.IsTrue(two.WaitFor("topic:/infrastructure/cluster/new " + RegistryUrl), two.Output);

                two.PressEnter();
                Assert.IsTrue(two.WaitForExit(), two.Output);
                // After the second server exits, the first must print the gone topic within 10
                // seconds instead of the default 60.
                Assert.IsTrue(one.WaitFor("topic:/infrastructure/cluster/gone http://localhost:8732/cOne/Registry", 10), one.Output);
            }
        }

        [Test]
        public void TheIntegrationExampleRunsItsFixturesInsideTheServer()
        {
            // The example's bin files are copied after bin's, overwriting any with the same name.
            using (ServerProcess server = StartConsoleMode(ServerProcess.CopyOfBin("../../examples/IntegrationExample/bin")))
            {
                Assert.IsTrue(server.WaitFor(Up), server.Output);
                StringAssert.Contains("Tests run: 2, Errors: 0, Failures: 0", server.Output);
                // \d+ accepts any number as the second value.
                StringAssert.IsMatch(@"DoneStuff->SomeBusinessObject\(test, \d+\)", server.Output);
            }
        }
    }
}
