/*
 * Stand-in for Spring.NET (no package registry here serves it): the context that cOne loads its
 * objects from, and the callback by which an object is handed the context that made it.
 */
using Spring.Objects.Factory;

namespace Spring.Context
{
    public interface IApplicationContext : IObjectFactory
    {
    }

    public interface IApplicationContextAware
    {
        IApplicationContext ApplicationContext { set; }
    }
}
