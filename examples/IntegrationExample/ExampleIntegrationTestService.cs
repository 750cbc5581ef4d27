using System;
using System.Reflection;
using Pelvavik.AppServer.cOne.IntegrationTest;

namespace IntegrationExample
{
    /// <summary>
    /// Runs the fixtures of this assembly inside the server when the component starts.
    /// </summary>
    public class ExampleIntegrationTestService : IntegrationTestService
    {
        protected override String GetExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
    }
}
