/*
 * Stand-in for Spring.NET's XmlApplicationContext (no package registry here serves Spring.NET). It
 * reads the object definitions of cOne's config files: <object id type> with <constructor-arg> and
 * <property> taking value or ref, a static factory-method (a generic one written as
 * Name<Namespace.Type, Assembly>), and a <dictionary> of <entry key value-ref>. Every object is a
 * singleton made when the context is made, refs resolved; an IApplicationContextAware object is
 * handed the context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Spring.Context.Support
{
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly IDictionary<string, XElement> definitions = new Dictionary<string, XElement>();
        private readonly IDictionary<string, object> objects = new Dictionary<string, object>();
        private readonly IList<string> names = new List<string>();

        /// <summary>
        /// Takes a plain file path read with XDocument.Load and creates every object at once,
        /// ignoring singleton and lazy-init attributes, unlike Spring.NET, which also accepts
        /// resource URIs and honors those attributes.
        /// </summary>
        public XmlApplicationContext(string file)
        {
            foreach (XElement definition in Children(XDocument.Load(file).Root, "object"))
            {
                string id = (string)definition.Attribute("id");
                definitions.Add(id, definition);
                names.Add(id);
            }
            foreach (string name in names)
            {
                GetObject(name);
            }
        }

        public object this[string name]
        {
            get { return GetObject(name); }
        }

        public string[] GetObjectNamesForType(Type type)
        {
            return names.Where(name => type.IsInstanceOfType(objects[name])).ToArray();
        }

        private object GetObject(string name)
        {
            object instance;
            if (objects.TryGetValue(name, out instance))
            {
                return instance;
            }
            XElement definition;
            if (!definitions.TryGetValue(name, out definition))
            {
                // Spring.NET throws NoSuchObjectDefinitionException for an unknown name; this stub
                // throws ArgumentException.
                throw new ArgumentException(string.Format("No object named '{0}' is defined", name));
            }
            instance = Create(definition);
            // Stored before its properties are set, so that two objects may refer to each other.
            objects[name] = instance;
            foreach (XElement property in Children(definition, "property"))
            {
                PropertyInfo info = instance.GetType().GetProperty((string)property.Attribute("name"));
                info.SetValue(instance, Resolve(property, info.PropertyType), null);
            }
            IApplicationContextAware aware = instance as IApplicationContextAware;
            if (aware != null)
            {
                aware.ApplicationContext = this;
            }
            return instance;
        }

        private object Create(XElement definition)
        {
            Type type = Type.GetType((string)definition.Attribute("type"), true);
            IList<XElement> arguments = Children(definition, "constructor-arg").ToList();
            string factoryMethod = (string)definition.Attribute("factory-method");
            if (factoryMethod != null)
            {
                MethodInfo method = FactoryMethod(type, factoryMethod, arguments.Count);
                return method.Invoke(null, Arguments(method.GetParameters(), arguments));
            }
            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                // Constructor arguments are matched only by count and position; index, name and
                // type attributes on constructor-arg are ignored here, whereas Spring.NET honors
                // them.
                if (parameters.Length == arguments.Count && Fits(parameters, arguments))
                {
                    return constructor.Invoke(Arguments(parameters, arguments));
                }
            }
            throw new ArgumentException(string.Format("No constructor of {0} takes the arguments of '{1}'",
                type, definition.Attribute("id")));
        }

        private static MethodInfo FactoryMethod(Type type, string factoryMethod, int argumentCount)
        {
            int open = factoryMethod.IndexOf('<');
            string name = open < 0 ? factoryMethod : factoryMethod.Substring(0, open);
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .First(m => m.Name == name && m.GetParameters().Length == argumentCount);
            if (open < 0)
            {
                return method;
            }
            string typeArgument = factoryMethod.Substring(open + 1, factoryMethod.LastIndexOf('>') - open - 1);
            return method.MakeGenericMethod(Type.GetType(typeArgument.Trim(), true));
        }

        private bool Fits(ParameterInfo[] parameters, IList<XElement> arguments)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                Type target = parameters[i].ParameterType;
                XAttribute reference = arguments[i].Attribute("ref");
                bool fits = reference != null
                    ? target.IsInstanceOfType(GetObject(reference.Value))
                    : target == typeof(string) || target.IsPrimitive;
                if (!fits)
                {
                    return false;
                }
            }
            return true;
        }

        private object[] Arguments(ParameterInfo[] parameters, IList<XElement> arguments)
        {
            return parameters.Select((parameter, i) => Resolve(arguments[i], parameter.ParameterType)).ToArray();
        }

        private object Resolve(XElement element, Type target)
        {
            XAttribute reference = element.Attribute("ref");
            if (reference != null)
            {
                return GetObject(reference.Value);
            }
            XElement dictionary = Children(element, "dictionary").FirstOrDefault();
            if (dictionary != null)
            {
                IDictionary result = (IDictionary)Activator.CreateInstance(
                    typeof(Dictionary<,>).MakeGenericType(target.GetGenericArguments()));
                foreach (XElement entry in Children(dictionary, "entry"))
                {
                    result.Add((string)entry.Attribute("key"), GetObject((string)entry.Attribute("value-ref")));
                }
                return result;
            }
            return Convert.ChangeType((string)element.Attribute("value"), target, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent.Elements().Where(element => element.Name.LocalName == name);
        }
    }
}
