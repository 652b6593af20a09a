// Stand-in of the host tool's API (the base of the generated wrapper interfaces and the host's
// run-time implementation of them): not the host tool itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torneTec.CmnEcuConfigBaseServices;

namespace torneTec.CmnEcuConfigBaseServices
{
    public interface IModule
    {
    }

    public interface IModuleContainer
    {
        string Description { get; set; }

        string GetName();
    }

    public interface IContainers<T> : IEnumerable<T>
    {
    }

    public interface IParameters<T> : IEnumerable<T>
    {
        bool Contains(T item);

        void Add(T item);
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public class DefinitionRefAttribute : Attribute
    {
        public DefinitionRefAttribute(string definitionRef)
        {
        }
    }

    /// <summary>
    /// Implements a generated wrapper interface at run time: a property keeps what was last set;
    /// a container list, a parameter list or a single sub-container is made on first read.
    /// </summary>
    internal class WrapperProxy : DispatchProxy
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal Type Type;
        internal string Name;
        internal string QualifiedName;

        internal static object Create(Type type, string name, string ownerQualifiedName)
        {
            var proxy = (WrapperProxy)Create(type, typeof(WrapperProxy));
            proxy.Type = type;
            proxy.Name = name;
            proxy.QualifiedName = ownerQualifiedName + "/" + name;
            return proxy;
        }

        public override string ToString()
        {
            return QualifiedName;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.Name == "GetName")
            {
                return Name;
            }
            string property = targetMethod.Name.Substring("get_".Length);
            if (args.Length == 1)
            {
                Values[property] = args[0];
                return null;
            }
            object value;
            if (!Values.TryGetValue(property, out value))
            {
                Type type = targetMethod.ReturnType;
                if (type.IsGenericType)
                {
                    value = Activator.CreateInstance(typeof(WrapperList<>).MakeGenericType(type.GetGenericArguments()), QualifiedName);
                }
                else if (typeof(IModuleContainer).IsAssignableFrom(type))
                {
                    value = Create(type, property, QualifiedName);
                }
                else
                {
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                }
                Values[property] = value;
            }
            return value;
        }
    }

    /// <summary>
    /// Container list or parameter list of a wrapper.
    /// </summary>
    internal class WrapperList<T> : List<T>, IContainers<T>, IParameters<T>
    {
        private readonly string ownerQualifiedName;

        public WrapperList(string ownerQualifiedName)
        {
            this.ownerQualifiedName = ownerQualifiedName;
        }

        internal T Create(string name)
        {
            return (T)WrapperProxy.Create(typeof(T), name, ownerQualifiedName);
        }
    }
}

namespace torneTec.SystemDesk.Libraries.BSWPluginBase
{
    /// <summary>
    /// Hands out the containers of a wrapper's container list by name. Containers made here join
    /// the list when this is disposed, in the order made; containers not asked for stay.
    /// </summary>
    public class SynchronizedContainerList<T> : IDisposable where T : IModuleContainer
    {
        private readonly WrapperList<T> containers;
        private readonly List<T> created = new List<T>();

        public SynchronizedContainerList(IContainers<T> containers)
        {
            this.containers = (WrapperList<T>)containers;
        }

        public T CreateOrGetContainer(string name)
        {
            T container = containers.Concat(created).FirstOrDefault(c => c.GetName() == name);
            if (container == null)
            {
                container = containers.Create(name);
                created.Add(container);
            }
            return container;
        }

        public void Dispose()
        {
            containers.AddRange(created);
            created.Clear();
        }
    }
}
