/*
 * Runs NUnit integration tests inside a started service. The first constructed instance is kept in
 * a static field, and tests reach its service registry through the static Registry property. Start
 * first starts the base service, then hands the subclass's assembly to the NUnit console runner.
 */
using System;

using Pelvavik.AppServer.cOne;
using Pelvavik.AppServer.cOne.Service;
using Pelvavik.AppServer.cOne.Registry;

using NUnit.ConsoleRunner;

namespace Pelvavik.AppServer.cOne.IntegrationTest
{
    public abstract class IntegrationTestService : AbstractService
    {
        #region Properties
        private static IntegrationTestService instance = null;

        public static IRegistry Registry
        { get { return IntegrationTestService.instance.ServiceRegistry; } }
        #endregion

        #region Class methods

        public IntegrationTestService()
        {
            // Only the first instance is stored; later instances leave Registry pointing at that
            // first one.
            if (IntegrationTestService.instance == null)
                IntegrationTestService.instance = this;
        }

        public override bool Start()
        {
            if ( base.Start() )
            {
                string[] args = new string[2];
                args[0] = @"-domain:None";
                args[1] = this.GetExecutingAssembly();

                // Main's result is ignored, so Start returns true whatever the tests' outcome.
                Runner.Main(args);
                return true;
            }
            else
                return false;
        }

        protected abstract String GetExecutingAssembly();

        #endregion
    }
}
