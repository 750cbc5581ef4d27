using Pelvavik.AppServer.cOne.Registry;

namespace Pelvavik.AppServer.cOne.Service
{
	/// <summary>
	/// Base Contract for all Services described via Service Definition Language
	/// </summary>
    public interface IService : ILifecycleAware
	{
		ServiceName Name { get; }
		IRegistry ServiceRegistry { get; set; }
	}
}
