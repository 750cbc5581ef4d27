/*
 * Lets test classes read the registry of the running IntegrationTestService instance through a
 * Registry property.
 */
using Pelvavik.AppServer.cOne.Registry;

namespace Pelvavik.AppServer.cOne.IntegrationTest
{
    public abstract class AbstractIntegrationTest
    {
        #region Properties
        protected IRegistry Registry { get { return IntegrationTestService.Registry; } }
        #endregion
    }
}
