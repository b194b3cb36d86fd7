// Stand-in for the Zenject dependency-injection framework: the attributes, DiContainer with the bindings the
// project and its host use, factories, MonoInstaller, IInitializable and ITickable, and a SceneContext that
// installs a scene, injects its MonoBehaviours, initializes what is bound and ticks the tickables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public bool Optional;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface IFactory<TParam1, TParam2, TValue>
    {
        TValue Create(TParam1 param1, TParam2 param2);
    }

    /// <summary>Base of the factories: the container hands it how to make its value.</summary>
    public abstract class FactoryBase<TValue>
    {
        internal Func<object[], object> creator;

        protected TValue CreateInternal(params object[] args)
        {
            return (TValue)creator(args);
        }
    }

    public class Factory<TValue> : FactoryBase<TValue>
    {
        public virtual TValue Create()
        {
            return CreateInternal();
        }
    }

    public class Factory<TParam1, TValue> : FactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param)
        {
            return CreateInternal(param);
        }
    }

    public class Factory<TParam1, TParam2, TParam3, TValue> : FactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            return CreateInternal(param1, param2, param3);
        }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    /// <summary>One binding: how a contract is resolved.</summary>
    public class Binding
    {
        internal Type concrete;
        internal object instance;
        internal bool hasInstance;
        internal bool single;
        internal Object prefab;
        internal Func<DiContainer, object> method;
        internal object cached;
        internal bool resolved;
    }

    public class ConcreteBinder
    {
        protected readonly DiContainer container;
        protected readonly Binding binding;

        internal ConcreteBinder(DiContainer container, Binding binding)
        {
            this.container = container;
            this.binding = binding;
        }

        public ConcreteBinder To<TConcrete>()
        {
            return To(typeof(TConcrete));
        }

        public ConcreteBinder To(Type concrete)
        {
            binding.concrete = concrete;
            return this;
        }

        public ConcreteBinder FromInstance(object instance)
        {
            binding.instance = instance;
            binding.hasInstance = true;
            binding.single = true;
            return this;
        }

        public ConcreteBinder FromMethod(Func<DiContainer, object> method)
        {
            binding.method = method;
            return this;
        }

        public ConcreteBinder FromComponentInNewPrefab(Object prefab)
        {
            binding.prefab = prefab;
            return this;
        }

        public ConcreteBinder AsSingle()
        {
            binding.single = true;
            return this;
        }
    }

    public class ConcreteBinder<TContract> : ConcreteBinder
    {
        internal ConcreteBinder(DiContainer container, Binding binding) : base(container, binding)
        {
        }

        public ConcreteBinder FromInstance(TContract instance)
        {
            return base.FromInstance(instance);
        }
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, List<Binding>> bindings = new Dictionary<Type, List<Binding>>();
        private readonly HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        private Binding NewBinding(IEnumerable<Type> contracts, Type concrete)
        {
            var binding = new Binding { concrete = concrete };
            foreach (Type contract in contracts)
            {
                if (!bindings.TryGetValue(contract, out List<Binding> list))
                {
                    bindings[contract] = list = new List<Binding>();
                }
                list.Add(binding);
            }
            return binding;
        }

        public ConcreteBinder<TContract> Bind<TContract>()
        {
            return new ConcreteBinder<TContract>(this, NewBinding(new[] { typeof(TContract) }, typeof(TContract)));
        }

        public ConcreteBinder BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        public ConcreteBinder BindInterfacesAndSelfTo<T>()
        {
            // This stub always makes the binding single; in Zenject the scope comes only from the
            // binding's own scope calls.
            return new ConcreteBinder(this, NewBinding(typeof(T).GetInterfaces().Prepend(typeof(T)), typeof(T))).AsSingle();
        }

        public ConcreteBinder BindFactory<TValue, TFactory>() where TFactory : FactoryBase<TValue>
        {
            return BindFactoryOf(typeof(TValue), typeof(TFactory));
        }

        public ConcreteBinder BindFactory<TParam1, TValue, TFactory>() where TFactory : FactoryBase<TValue>
        {
            return BindFactoryOf(typeof(TValue), typeof(TFactory));
        }

        public ConcreteBinder BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>() where TFactory : FactoryBase<TValue>
        {
            return BindFactoryOf(typeof(TValue), typeof(TFactory));
        }

        /// <summary>The factory is bound as a single; what it creates follows the value binding's From….</summary>
        private ConcreteBinder BindFactoryOf(Type value, Type factory)
        {
            Binding valueBinding = new Binding { concrete = value };
            Binding factoryBinding = NewBinding(new[] { factory }, factory);
            factoryBinding.single = true;
            factoryBinding.method = c =>
            {
                object f = c.Instantiate(factory);
                SetCreator(f, args => c.Create(valueBinding, args));
                return f;
            };
            return new ConcreteBinder(this, valueBinding);
        }

        private static void SetCreator(object factory, Func<object[], object> creator)
        {
            for (Type t = factory.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField("creator", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(factory, creator);
                    return;
                }
            }
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public object Resolve(Type contract)
        {
            if (!TryResolve(contract, out object value))
            {
                throw new ZenjectException("Unable to resolve '" + contract.Name + "'.");
            }
            return value;
        }

        public List<TContract> ResolveAll<TContract>()
        {
            return bindings.TryGetValue(typeof(TContract), out List<Binding> list)
                ? list.Select(b => (TContract)Create(b, new object[0])).ToList()
                : new List<TContract>();
        }

        private bool TryResolve(Type contract, out object value)
        {
            if (contract == typeof(DiContainer))
            {
                value = this;
                return true;
            }
            if (bindings.TryGetValue(contract, out List<Binding> list))
            {
                // With several bindings for the contract, the first is taken; Zenject throws when
                // more than one match is found for a single resolve.
                value = Create(list[0], new object[0]);
                return true;
            }
            if (contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = contract.GetGenericArguments()[0];
                var all = (System.Collections.IList)Activator.CreateInstance(contract);
                if (bindings.TryGetValue(element, out List<Binding> elements))
                {
                    foreach (Binding b in elements)
                    {
                        all.Add(Create(b, new object[0]));
                    }
                }
                value = all;
                return true;
            }
            value = null;
            return false;
        }

        internal object Create(Binding binding, object[] args)
        {
            if (binding.single && binding.resolved)
            {
                return binding.cached;
            }
            object value;
            if (binding.hasInstance)
            {
                value = binding.instance;
                if (value != null && !(value is Object o && o == null))
                {
                    // This stub injects a FromInstance object when it is resolved; Zenject leaves
                    // such an instance uninjected.
                    Inject(value);
                }
            }
            else if (binding.method != null)
            {
                value = binding.method(this);
            }
            else if (binding.prefab != null)
            {
                GameObject go = InstantiatePrefab(binding.prefab, null, args);
                value = go.GetComponentInChildren(binding.concrete, true);
            }
            else if (typeof(Component).IsAssignableFrom(binding.concrete))
            {
                var go = new GameObject(binding.concrete.Name);
                value = InstantiateComponent(binding.concrete, go, args);
            }
            else
            {
                value = Instantiate(binding.concrete, args);
            }
            if (binding.single)
            {
                binding.cached = value;
                binding.resolved = true;
            }
            return value;
        }

        /// <summary>Makes an object through its [Inject] constructor (or the one with most parameters), then injects it.</summary>
        public object Instantiate(Type type, IEnumerable<object> extraArgs = null)
        {
            var args = (extraArgs ?? new object[0]).ToList();
            ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo ctor = ctors.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null)
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? ctors.OrderBy(c => c.GetParameters().Length).First();
            object value = ctor.Invoke(Arguments(ctor.GetParameters(), args, type));
            Inject(value, args);
            return value;
        }

        private object[] Arguments(ParameterInfo[] parameters, List<object> args, Type owner)
        {
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo p = parameters[i];
                int index = args.FindIndex(a => a != null && p.ParameterType.IsInstanceOfType(a));
                if (index >= 0)
                {
                    values[i] = args[index];
                    args.RemoveAt(index);
                }
                else if (TryResolve(p.ParameterType, out object value))
                {
                    values[i] = value;
                }
                else if (p.HasDefaultValue || p.GetCustomAttribute<InjectAttribute>()?.Optional == true)
                {
                    values[i] = p.HasDefaultValue ? p.DefaultValue : null;
                }
                else
                {
                    throw new ZenjectException("Unable to resolve '" + p.ParameterType.Name + "' while building '" + owner.Name + "'.");
                }
            }
            return values;
        }

        public void Inject(object target)
        {
            Inject(target, new List<object>());
        }

        public void Inject(object target, IEnumerable<object> extraArgs)
        {
            if (!injected.Add(target))
            {
                return;
            }
            var args = extraArgs.ToList();
            var chain = new List<Type>();
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (MemberInfo member in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags)).OrderBy(m => m.MetadataToken))
                {
                    InjectAttribute attribute = member.GetCustomAttribute<InjectAttribute>();
                    if (attribute == null)
                    {
                        continue;
                    }
                    Type type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                    int index = args.FindIndex(a => a != null && type.IsInstanceOfType(a));
                    object value;
                    if (index >= 0)
                    {
                        value = args[index];
                        args.RemoveAt(index);
                    }
                    else if (!TryResolve(type, out value))
                    {
                        if (attribute.Optional)
                        {
                            continue;
                        }
                        throw new ZenjectException("Unable to resolve '" + type.Name + "' while injecting '" + target.GetType().Name + "'.");
                    }
                    if (member is FieldInfo field)
                    {
                        field.SetValue(target, value);
                    }
                    else
                    {
                        PropertyInfo property = (PropertyInfo)member;
                        (property.SetMethod ?? property.DeclaringType.GetProperty(property.Name, flags).SetMethod).Invoke(target, new[] { value });
                    }
                }
            }
            foreach (Type t in chain)
            {
                foreach (MethodInfo method in t.GetMethods(flags).Where(m => m.GetCustomAttribute<InjectAttribute>() != null).OrderBy(m => m.MetadataToken))
                {
                    method.Invoke(target, Arguments(method.GetParameters(), args, target.GetType()));
                }
            }
        }

        /// <summary>Clones the prefab and injects every component of the clone, the extra arguments first.</summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parent, IEnumerable<object> extraArgs)
        {
            GameObject source = prefab is Component c ? c.gameObject : (GameObject)prefab;
            GameObject go = Object.Instantiate(source, parent);
            var args = extraArgs.ToList();
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Inject(mb, args);
            }
            return go;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent)
        {
            return InstantiatePrefabForComponent<T>(prefab, parent, new object[0]);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent, IEnumerable<object> extraArgs)
        {
            return InstantiatePrefab(prefab, parent, extraArgs).GetComponentInChildren<T>(true);
        }

        public Component InstantiateComponent(Type type, GameObject gameObject, IEnumerable<object> extraArgs)
        {
            Component component = gameObject.AddComponent(type);
            Inject(component, extraArgs);
            return component;
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }
    }

    /// <summary>Ticks the bound ITickables once a frame.</summary>
    public class TickableManager : MonoBehaviour
    {
        internal readonly List<ITickable> tickables = new List<ITickable>();

        private void Update()
        {
            foreach (ITickable tickable in tickables.ToList())
            {
                tickable.Tick();
            }
        }
    }

    /// <summary>What Zenject's scene context does when a scene starts.</summary>
    public static class SceneContext
    {
        /// <summary>
        /// Installs the bindings, injects every MonoBehaviour of the scene, calls Initialize on each bound
        /// IInitializable and ticks each bound ITickable every frame.
        /// </summary>
        public static TickableManager Run(DiContainer container, params MonoInstaller[] installers)
        {
            foreach (MonoInstaller installer in installers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>(true))
            {
                container.Inject(mb);
            }
            foreach (IInitializable initializable in container.ResolveAll<IInitializable>())
            {
                initializable.Initialize();
            }
            var manager = new GameObject("SceneContext").AddComponent<TickableManager>();
            manager.tickables.AddRange(container.ResolveAll<ITickable>());
            return manager;
        }
    }
}
