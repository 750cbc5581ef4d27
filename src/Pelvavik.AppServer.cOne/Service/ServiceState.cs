/*
 * Lifecycle states a service reports; None is the default, zero value.
 */
namespace Pelvavik.AppServer.cOne.Service
{
    public enum ServiceState
    {
          None
        , Initialized
        , Started
        , Stopped
    }
}
