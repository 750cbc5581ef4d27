/*
 * Deploys the components described by description files next to the executing assembly. Start runs
 * four steps in a fixed order, because each step reads the fields the one before it filled. First
 * each XML description is read into a map keyed by name. Then a graph is built with an edge from
 * each dependency to its dependent, and a graph with a cycle is rejected. Finally the components
 * are walked in topological order. For each one, its Spring context is loaded, the context's
 * registry proxy is wired to this manager's registry, and the component is registered. Components
 * marked autostart then have their lifecycle object initialized and started.
 */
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
        /// <summary>
        /// Array-backed graph filled by CreateGraph; it stays null until Start reaches that step.
        /// </summary>
        private ArrayAdjacencyGraph<ComponentDescription, SEdge<ComponentDescription>> graph;
        private IServiceLifecycleManager lifecycleManager;
        /// <summary>
        /// Map from component name to description, rebuilt on each LoadComponentDescriptions call.
        /// </summary>
        private ComponentList components = null;
        public IServiceLifecycleManager LifecycleManager
        {
            get { return this.lifecycleManager; }
            set { this.lifecycleManager = value; }
        }

        private static ILog logger = LogManager.GetLogger(typeof(DeploymentManager));
        
        public override bool Start()
        {
            // If the base start fails, nothing is loaded or deployed. Exceptions from any of the
            // steps below propagate out of Start.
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
            // Edges run from dependency to dependent, so the sort yields dependencies first. Take
            // the descriptions Main2 writes: C has none, A needs C, and B and D need A. C then
            // comes before A, and A before B and D.
            foreach (ComponentDescription component in this.graph.TopologicalSort())
            {
                // The config file is named after the component, e.g. ComponentA-spring.config.
                string fileName = component.Name + "-spring.config";
                IApplicationContext context = new XmlApplicationContext(fileName);

                // The member is bound at runtime, so the context object only needs a settable
                // ServiceRegistry property.
                dynamic serviceRegistryProxy = context["ServiceRegistryProxy"];
                serviceRegistryProxy.ServiceRegistry = this.ServiceRegistry;

                // The component is registered whether or not it autostarts.
                this.ServiceRegistry.RegisterComponent(new ComponentInformation(
                    component.Name, component.Autostart, component.Dependencies));

                if (component.Autostart)
                {
                    logger.InfoFormat("Component {0}: autostart enabled", component);
                    // The object is bound dynamically and only needs Init and Start methods; their
                    // return values are ignored.
                    dynamic lifecycleObject = context["ServiceLifecycleManager"];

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
            // This matches every file whose name ends in description.xml, e.g.
            // componenta-description.xml.
            FileInfo[] fileInfos = info.GetFiles("*description.xml");
            // One file logs "file"; zero or four files log "files".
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

                // Dictionary.Add throws if two descriptions share a Name.
                components.FoundComponents.Add(component.Name, component);
            }
        }

        private void CreateGraph()
        {
            List<SEdge<ComponentDescription>> edges = new List<SEdge<ComponentDescription>>();
            foreach (KeyValuePair<string, ComponentDescription> pair in components.FoundComponents)
            {
                if (pair.Value.Dependencies != null)
                {
                    foreach (string dependency in pair.Value.Dependencies)
                    {
                        // A dependency with no description aborts deployment before any graph
                        // exists.
                        if (!components.FoundComponents.ContainsKey(dependency))
                        {
                            throw new KeyNotFoundException(string.Format(
                                "{0} depends on {1}, which has no description to deploy", pair.Value, dependency));
                        }
                        ComponentDescription desc = components.FoundComponents[dependency];
                        // The source is the dependency and the target is its dependent, which
                        // orders the topological sort.
                        SEdge<ComponentDescription> edge = new SEdge<ComponentDescription>(desc, pair.Value);
                        edges.Add(edge);
                        logger.Debug(string.Format("{0} depends on {1}", pair.Value, desc));
                    }
                }
            }

            // A graph built from edges alone contains only vertices that occur in some edge, which
            // is why the loop below is needed.
            AdjacencyGraph<ComponentDescription, SEdge<ComponentDescription>> adj =
                edges.ToAdjacencyGraph<ComponentDescription, SEdge<ComponentDescription>>();

            foreach (KeyValuePair<string, ComponentDescription> pair in components.FoundComponents)
            {
                //Add nodes with no incoming or outgoing edges
                if (!adj.ContainsVertex(pair.Value))
                {
                    adj.AddVertex(pair.Value);
                }
            }
            // The array form is built once from the finished adjacency graph; later steps only
            // read it.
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

        /// <summary>
        /// Writes four sample descriptions, with the dependencies traced at the topological sort,
        /// to paths relative to the working directory.
        /// </summary>
        public static void Main2(string[] args)
        {
            ComponentDescription a = new ComponentDescription { Name = "ComponentA", Dependencies = new[] { "ComponentC" } };
            ComponentDescription b = new ComponentDescription { Name = "ComponentB", Dependencies = new[] { "ComponentA", "ComponentC" } };
            ComponentDescription c = new ComponentDescription { Name = "ComponentC", Dependencies = null };
            ComponentDescription d = new ComponentDescription { Name = "ComponentD", Dependencies = new[] { "ComponentA" } };

            XmlSerializer serializer = new XmlSerializer(typeof(ComponentDescription));
            TextWriter aWriter = new StreamWriter(@"..\..\..\ServiceAContract\componenta-description.xml");
            TextWriter bWriter = new StreamWriter(@"..\..\..\ServiceBContract\componentb-description.xml");
            TextWriter cWriter = new StreamWriter(@"..\..\..\ServiceCContract\componentc-description.xml");
            TextWriter dWriter = new StreamWriter(@"..\..\..\ServiceDContract\componentd-description.xml");
            serializer.Serialize(aWriter, a);
            aWriter.Close();
            serializer.Serialize(bWriter, b);
            bWriter.Close();
            serializer.Serialize(cWriter, c);
            cWriter.Close();
            serializer.Serialize(dWriter, d);
            dWriter.Close();
        }
    }
}
