/*
 * Main picks how to host COneService: with no arguments it hands the service to the Windows
 * service control manager, and with any argument it runs the same start path from the console. It
 * first sets the working directory to the executable's folder so relative paths such as
 * spring.config resolve there.
 */
using System;
using System.ServiceProcess;

using Pelvavik.AppServer.cOne;
using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

using Spring.Context.Support;
using Spring.Objects.Factory;

namespace Pelvavik.AppServer.cOne
{
    public class Program
    {
        // The main entry point for the process
        public static void Main(string[] args)
        {
            // Make sure we're running at the location of the application
            // The folder of cOne.exe itself: under Mono the process's main module is the runtime.
            System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(
                                                    System.Reflection.Assembly.GetExecutingAssembly().Location));
            log4net.Config.XmlConfigurator.Configure();

            if (args == null || args.Length == 0)
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
                { 
                    new COneService() 
                };
                ServiceBase.Run(ServicesToRun);
            }
            else
            {
                COneService cOneService = new COneService();
                cOneService.ManualStart();

                Console.WriteLine("cOne AppServer up and running...");
                // Blocks until Enter is pressed, which keeps the started services running in
                // console mode.
                Console.ReadLine();

                cOneService.ManualStop();
            }
        }
    }
}
