/*
 * Drives Init, Start and Stop across every object in a Spring.NET application context that
 * implements ILifecycleAware. Each of these methods first runs the base class version and only
 * continues if it returns true. It then looks up those objects by name and calls the same method
 * on each. ApplicationContext must be set before any of these calls.
 */
using System;
using Spring.Context;
using Spring.Objects.Factory;

namespace Pelvavik.AppServer.cOne.Service
{
    public class ServiceLifecycleManager : AbstractService, IServiceLifecycleManager, ILifecycleAware, IApplicationContextAware
    {
        public ComponentInformation ComponentInformation
        {
            get;
            set;
        }

        /// <summary>
        /// Matches the EventHandler signature so it can be attached to a channel's close event;
        /// sender and arguments are ignored.
        /// </summary>
        public void ChannelClosed(object sender, EventArgs e)
        {
            FireChannelClosed();
        }

        private void FireChannelClosed()
        {
            Stop();
        }

        public override bool Init()
        {
            if (base.Init())
            {
                foreach (string name in ApplicationContext.GetObjectNamesForType(typeof(ILifecycleAware)))
                {
                    // With dynamic, the method call below is bound at runtime against the object's
                    // actual type.
                    dynamic component = ApplicationContext[name];

                    // Skipping its own type stops the manager from recursing into itself, since it
                    // also implements ILifecycleAware.
                    if (component.GetType() != typeof(ServiceLifecycleManager) && !component.GetType().FullName.Contains("Castle.Proxies."))
                    {
                        component.Init();
                    }

                }
                // Returns true whatever the components' own Init results were.
                return true;
            }
            return false;
        }
        public override bool Start()
        {            
            if (base.Start())
            {
                foreach (string name in ApplicationContext.GetObjectNamesForType(typeof(ILifecycleAware)))
                {
                    dynamic component = ApplicationContext[name];

                    if (component.GetType() != typeof(ServiceLifecycleManager) && !component.GetType().FullName.Contains("Castle.Proxies."))
                    {
                        component.Start();
                    }

                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Components are stopped in lookup order, the same order used by Start, not in
                // reverse.
                foreach (string name in ApplicationContext.GetObjectNamesForType(typeof(ILifecycleAware)))
                {
                    dynamic component = ApplicationContext[name];

                    if (component.GetType() != typeof(ServiceLifecycleManager) && !component.GetType().FullName.Contains("Castle.Proxies."))
                    {
                        component.Stop();
                    }

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Spring assigns this because the class implements IApplicationContextAware.
        /// </summary>
        public IApplicationContext ApplicationContext
        {
            get;
            set;
        }

    }
}
