using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Pelvavik.AppServer.cOne.Service;
using log4net;
using QuickGraph;
using QuickGraph.Algorithms;
using Spring.Context;
using Spring.Context.Support;

namespace Pelvavik.AppServer.cOne.Deployment
{
    public class DeploymentManager : AbstractService, IDeploymentManager
    {
        private ArrayAdjacencyGraph<ComponentDescription, SEdge<ComponentDescription>> graph;
        private IServiceLifecycleManager w;
        private ComponentList components = null;
        public IServiceLifecycleManager LifecycleManager
        {
            get { return this.w; }
            set { this.w = value; }
        }

        private static ILog logger = LogManager.GetLogger(typeof(DeploymentManager));
        
        public override bool Start()
        {
            if (base.Start())
            {
                LoadComponentDescriptions();
                CreateGraph();
                CheckCyclicDependency();
                DeployNewComponents();
                logger.Debug("DeploymentManager running");
                return true;
            }
            
            return false;
        }

        private void DeployNewComponents()
        {
            foreach (ComponentDescription component in this.graph.TopologicalSort())
            {
                string fileName = component.Name + "-spring.config";
                IApplicationContext aac = new XmlApplicationContext(fileName);

                dynamic serviceRegistryProxy = aac["ServiceRegistryProxy"];
                serviceRegistryProxy.ServiceRegistry = this.ServiceRegistry;

                this.ServiceRegistry.RegisterComponent(new ComponentInformation(
                    component.Name, component.Autostart, component.Dependencies));

                if (component.Autostart)
                {
                    logger.InfoFormat("Component {0}: autostart enabled", component);
                    dynamic lifecycleObject = aac["ServiceLifecycleManager"];

                    lifecycleObject.Init();
                    lifecycleObject.Start();
                }
                else
                {
                    logger.InfoFormat("Component {0}: autostart disabled", component);
                }
            }
        }

        private void LoadComponentDescriptions()
        {
            string runningDir = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            DirectoryInfo info = new DirectoryInfo(runningDir);
            FileInfo[] fileInfos = info.GetFiles("*description.xml");
            logger.Info(string.Format("Found {0} file{1} to deploy",
                fileInfos.Length,
                (fileInfos.Length == 1) ? "" : "s"));

            components = new ComponentList();
            XmlSerializer ser = new XmlSerializer(typeof(ComponentDescription));
            foreach (FileInfo file in fileInfos)
            {
                ComponentDescription component;
                using (TextReader reader = new StreamReader(file.FullName))
                {
                    component = (ComponentDescription)ser.Deserialize(reader);
                }

                components.FoundComponents.Add(component.Name, component);
            }
        }

        private void CreateGraph()
        {
            List<SEdge<ComponentDescription>> edges = new List<SEdge<ComponentDescription>>();
            foreach (KeyValuePair<string, ComponentDescription> pair in components.FoundComponents)
            {
                KeyValuePair<string, ComponentDescription> ccc = pair;
                if (ccc.Value.Dependencies != null)
                {
                    foreach (string s in ccc.Value.Dependencies)
                    {
                        if (!components.FoundComponents.ContainsKey(s))
                        {
                            throw new KeyNotFoundException(string.Format(
                                "{0} depends on {1}, which has no description to deploy", ccc.Value, s));
                        }
                        ComponentDescription desc = components.FoundComponents[s];
                        SEdge<ComponentDescription> edge = new SEdge<ComponentDescription>(desc, ccc.Value);
                        edges.Add(edge);
                        logger.Debug(string.Format("{0} depends on {1}", ccc.Value, desc));
                    }
                }
            }

            AdjacencyGraph<ComponentDescription, SEdge<ComponentDescription>> adj =
                edges.ToAdjacencyGraph<ComponentDescription, SEdge<ComponentDescription>>();

            foreach (KeyValuePair<string, ComponentDescription> pair in components.FoundComponents)
            {
                KeyValuePair<string, ComponentDescription> ccc = pair;
                //Add nodes with no incoming or outgoing edges
                if (!adj.ContainsVertex(ccc.Value))
                {
                    adj.AddVertex(ccc.Value);
                }
            }
            graph = adj.ToArrayAdjacencyGraph();

        }

        private static double GiveLength(SEdge<ComponentDescription> edge)
        {
            return 1;
        }

        /*
        * If cyclic dependencies for a component E.g. a -depend on-> b ... p -depend on-> a,
        * found, we have to abort the deployment and tell about this impossibility
        */
        private void CheckCyclicDependency()
        {
            if (!graph.IsDirectedAcyclicGraph())
            {
                throw new CyclicDependencyException("");
            }
        }

        public static void Main2(string[] args)
        {
            ComponentDescription a = new ComponentDescription { Name = "ComponentA", Dependencies = new[] { "ComponentC" } };
            ComponentDescription b = new ComponentDescription { Name = "ComponentB", Dependencies = new[] { "ComponentA", "ComponentC" } };
            ComponentDescription c = new ComponentDescription { Name = "ComponentC", Dependencies = null };
            ComponentDescription d = new ComponentDescription { Name = "ComponentD", Dependencies = new[] { "ComponentA" } };

            XmlSerializer dd = new XmlSerializer(typeof(ComponentDescription));
            TextWriter t2w = new StreamWriter(@"..\..\..\ServiceAContract\componenta-description.xml");
            TextWriter t3w = new StreamWriter(@"..\..\..\ServiceBContract\componentb-description.xml");
            TextWriter t4w = new StreamWriter(@"..\..\..\ServiceCContract\componentc-description.xml");
            TextWriter t5w = new StreamWriter(@"..\..\..\ServiceDContract\componentd-description.xml");
            dd.Serialize(t2w, a);
            t2w.Close();
            dd.Serialize(t3w, b);
            t3w.Close();
            dd.Serialize(t4w, c);
            t4w.Close();
            dd.Serialize(t5w, d);
            t5w.Close();
        }
    }
}
