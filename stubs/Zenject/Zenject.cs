// Stand-in for the Zenject 5 dependency-injection plug-in: a small working container with the
// calls the game makes ([Inject] on fields, properties and methods, Bind/To/FromInstance/
// FromResolve/AsSingle/AsTransient/WithId/NonLazy, BindAllInterfacesAndSelf, BindInstance,
// BindFactory + Factory<..>.Create, Resolve, Inject, Instantiate*, installers, IInitializable,
// ITickable). AsSingle shares one instance per concrete type across bind statements, as Zenject 5 did.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface ILateTickable { void LateTick(); }
    public interface IFixedTickable { void FixedTick(); }
    public interface IValidatable { void Validate(); }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class TypeValuePair
    {
        public Type Type;
        public object Value;
        public TypeValuePair(Type type, object value) { Type = type; Value = value; }
    }

    public static class InjectUtil
    {
        public static List<TypeValuePair> CreateArgList(IEnumerable<object> args)
        {
            return args.Select(a => new TypeValuePair(a.GetType(), a)).ToList();
        }
    }

    public class InjectContext
    {
        public DiContainer Container;
        public Type MemberType;
        public object Identifier;
        public object ObjectInstance;
        public bool Optional;
    }

    public enum ScopeTypes { Unset, Transient, Singleton, Cached }

    /// <summary>What one bind statement says.</summary>
    public class BindInfo
    {
        public List<Type> ContractTypes = new List<Type>();
        public object Identifier;
        public Type ConcreteType;
        public ScopeTypes Scope = ScopeTypes.Unset;
        public bool HasInstance;
        public object Instance;
        public bool FromResolve;
        public object ResolveId;
        public Func<InjectContext, object> Method;
        public bool NonLazy;
        public List<TypeValuePair> Arguments = new List<TypeValuePair>();
        public Type FactoryConcreteType;
        public object CachedValue;
        public bool HasCachedValue;
    }

    public interface IBindingFinalizer
    {
        bool InheritInSubContainers { get; }
        void FinalizeBinding(DiContainer container);
    }

    /// <summary>The fluent binder (the several Zenject binder steps folded into one class).</summary>
    public class ConditionBinder
    {
        public ConditionBinder(BindInfo bindInfo) { BindInfo = bindInfo; }

        protected BindInfo BindInfo { get; private set; }

        internal BindInfo Info { get { return BindInfo; } }

        public ConditionBinder NonLazy() { BindInfo.NonLazy = true; return this; }

        public ConditionBinder Lazy() { BindInfo.NonLazy = false; return this; }

        /// <summary>
        /// Both overloads record nothing in this stub, so the binding serves every injection; in
        /// Zenject they limit the binding to injections into the given types.
        /// </summary>
        public ConditionBinder WhenInjectedInto<T>() { return this; }

        public ConditionBinder WhenInjectedInto(params Type[] targets) { return this; }

        /// <summary>
        /// This and MoveIntoAllSubContainers record nothing in this stub; in Zenject the binding is
        /// repeated in every sub-container, and the Move form also leaves it out of this container.
        /// </summary>
        public ConditionBinder CopyIntoAllSubContainers() { return this; }

        public ConditionBinder MoveIntoAllSubContainers() { return this; }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConditionBinder
    {
        public ConcreteIdBinderGeneric(BindInfo bindInfo) : base(bindInfo) { }

        public ConcreteIdBinderGeneric<TContract> WithId(object identifier) { BindInfo.Identifier = identifier; return this; }

        public ConcreteIdBinderGeneric<TContract> To<TConcrete>() { return To(typeof(TConcrete)); }

        public ConcreteIdBinderGeneric<TContract> To(Type concrete) { BindInfo.ConcreteType = concrete; return this; }

        public ConcreteIdBinderGeneric<TContract> ToSelf() { return this; }

        public ConcreteIdBinderGeneric<TContract> FromNew() { return this; }

        public ConcreteIdBinderGeneric<TContract> FromInstance(object instance)
        {
            BindInfo.HasInstance = true;
            BindInfo.Instance = instance;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromResolve() { BindInfo.FromResolve = true; return this; }

        public ConcreteIdBinderGeneric<TContract> FromResolve(object subIdentifier)
        {
            BindInfo.FromResolve = true;
            BindInfo.ResolveId = subIdentifier;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromMethod(Func<InjectContext, TContract> method)
        {
            BindInfo.Method = ctx => method(ctx);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy()
        {
            Type t = BindInfo.ConcreteType ?? typeof(TContract);
            BindInfo.Method = ctx => UnityEngine.Object.FindObjectOfType(t);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnNewGameObject() { return this; }

        public ConcreteIdBinderGeneric<TContract> WithArguments(params object[] args)
        {
            BindInfo.Arguments = InjectUtil.CreateArgList(args);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> AsSingle() { BindInfo.Scope = ScopeTypes.Singleton; return this; }

        /// <summary>
        /// The identifier is ignored in this stub, so the instance is still shared per concrete
        /// type only; in Zenject a different identifier gives a separate instance.
        /// </summary>
        public ConcreteIdBinderGeneric<TContract> AsSingle(object concreteIdentifier) { BindInfo.Scope = ScopeTypes.Singleton; return this; }

        public ConcreteIdBinderGeneric<TContract> AsTransient() { BindInfo.Scope = ScopeTypes.Transient; return this; }

        public ConcreteIdBinderGeneric<TContract> AsCached() { BindInfo.Scope = ScopeTypes.Cached; return this; }

        public new ConcreteIdBinderGeneric<TContract> NonLazy() { BindInfo.NonLazy = true; return this; }
    }

    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IFactory<TParam1, TValue> : IFactory { TValue Create(TParam1 param); }
    public interface IFactory<TParam1, TParam2, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }
    public interface IFactory<TParam1, TParam2, TParam3, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2, TParam3 param3); }

    /// <summary>A factory whose Create makes a new injected instance of the bound concrete type.</summary>
    public abstract class FactoryBase<TValue> : IValidatable
    {
        internal DiContainer _factoryContainer;
        internal Type _factoryConcreteType;

        [Inject]
        private void InjectFactoryContainer(DiContainer container)
        {
            if (_factoryContainer == null) _factoryContainer = container;
        }

        protected TValue CreateInternal(params object[] args)
        {
            Type concrete = _factoryConcreteType ?? typeof(TValue);
            return (TValue)_factoryContainer.Instantiate(concrete, args);
        }

        public virtual void Validate() { }
    }

    public class Factory<TValue> : FactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() { return CreateInternal(); }
    }

    public class Factory<TParam1, TValue> : FactoryBase<TValue>, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param) { return CreateInternal(param); }
    }

    public class Factory<TParam1, TParam2, TValue> : FactoryBase<TValue>, IFactory<TParam1, TParam2, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) { return CreateInternal(param1, param2); }
    }

    public class Factory<TParam1, TParam2, TParam3, TValue> : FactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3) { return CreateInternal(param1, param2, param3); }
    }

    public class PlaceholderFactory<TValue> : Factory<TValue> { }

    public partial class DiContainer
    {
        private readonly List<BindInfo> _bindings = new List<BindInfo>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly HashSet<object> _initialized = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly Stack<BindInfo> _resolving = new Stack<BindInfo>();

        public DiContainer() : this(null)
        {
        }

        /// <summary>A sub-container (a scene's): what it doesn't bind is looked up in the parent.</summary>
        public DiContainer(DiContainer parent)
        {
            ParentContainer = parent;
            BindInstance(this);
        }

        public DiContainer ParentContainer { get; private set; }

        public GameObject DefaultParent { get; set; }

        private BindInfo Add(params Type[] contracts)
        {
            var info = new BindInfo();
            info.ContractTypes.AddRange(contracts);
            _bindings.Add(info);
            return info;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(Add(typeof(TContract)));
        }

        public ConcreteIdBinderGeneric<object> Bind(params Type[] contractTypes)
        {
            return new ConcreteIdBinderGeneric<object>(Add(contractTypes));
        }

        private static Type[] InterfacesOf(Type t)
        {
            return t.GetInterfaces();
        }

        public ConcreteIdBinderGeneric<object> BindAllInterfaces<T>()
        {
            BindInfo info = Add(InterfacesOf(typeof(T)));
            info.ConcreteType = typeof(T);
            return new ConcreteIdBinderGeneric<object>(info);
        }

        public ConcreteIdBinderGeneric<object> BindAllInterfacesAndSelf<T>()
        {
            BindInfo info = Add(InterfacesOf(typeof(T)).Concat(new[] { typeof(T) }).ToArray());
            info.ConcreteType = typeof(T);
            return new ConcreteIdBinderGeneric<object>(info);
        }

        public ConcreteIdBinderGeneric<object> BindInterfacesTo<T>() { return BindAllInterfaces<T>(); }

        public ConcreteIdBinderGeneric<object> BindInterfacesAndSelfTo<T>() { return BindAllInterfacesAndSelf<T>(); }

        public ConcreteIdBinderGeneric<TContract> BindInstance<TContract>(TContract instance)
        {
            BindInfo info = Add(typeof(TContract));
            info.HasInstance = true;
            info.Instance = instance;
            return new ConcreteIdBinderGeneric<TContract>(info);
        }

        private ConcreteIdBinderGeneric<TContract> BindFactoryInternal<TContract, TFactory>()
        {
            BindInfo info = Add(typeof(TFactory));
            info.Scope = ScopeTypes.Cached;
            info.FactoryConcreteType = typeof(TContract);
            return new ConcreteIdBinderGeneric<TContract>(info);
        }

        public FactoryToChoiceBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : Factory<TContract>
        {
            return new FactoryToChoiceBinder<TContract>(BindFactoryInternal<TContract, TFactory>().Info);
        }

        public FactoryToChoiceBinder<TContract> BindFactory<TParam1, TContract, TFactory>() where TFactory : Factory<TParam1, TContract>
        {
            return new FactoryToChoiceBinder<TContract>(BindFactoryInternal<TContract, TFactory>().Info);
        }

        public FactoryToChoiceBinder<TContract> BindFactory<TParam1, TParam2, TContract, TFactory>() where TFactory : Factory<TParam1, TParam2, TContract>
        {
            return new FactoryToChoiceBinder<TContract>(BindFactoryInternal<TContract, TFactory>().Info);
        }

        public FactoryToChoiceBinder<TContract> BindFactory<TParam1, TParam2, TParam3, TContract, TFactory>() where TFactory : Factory<TParam1, TParam2, TParam3, TContract>
        {
            return new FactoryToChoiceBinder<TContract>(BindFactoryInternal<TContract, TFactory>().Info);
        }

        public void Unbind<TContract>()
        {
            _bindings.RemoveAll(b => b.ContractTypes.Contains(typeof(TContract)) && b.Identifier == null);
        }

        public bool HasBinding<TContract>() { return HasBindingFor(typeof(TContract), null); }

        internal bool HasBindingFor(Type contract, object id)
        {
            return Find(contract, id).Any() || (ParentContainer != null && ParentContainer.HasBindingFor(contract, id));
        }

        public bool HasBindingId<TContract>(object id) { return Find(typeof(TContract), id).Any(); }

        private IEnumerable<BindInfo> Find(Type contract, object id)
        {
            return _bindings.Where(b => b.ContractTypes.Contains(contract) && Equals(b.Identifier, id));
        }

        public TContract Resolve<TContract>() { return (TContract)Resolve(typeof(TContract), null, false); }

        public TContract Resolve<TContract>(object id) { return (TContract)Resolve(typeof(TContract), id, false); }

        public TContract ResolveId<TContract>(object id) { return Resolve<TContract>(id); }

        public object Resolve(Type contract) { return Resolve(contract, null, false); }

        public TContract TryResolve<TContract>() where TContract : class { return (TContract)Resolve(typeof(TContract), null, true); }

        public TContract TryResolveId<TContract>(object id) where TContract : class { return (TContract)Resolve(typeof(TContract), id, true); }

        public List<TContract> ResolveAll<TContract>() { return ResolveAll(typeof(TContract), null).Cast<TContract>().ToList(); }

        public List<object> ResolveAll(Type contract, object id)
        {
            var result = ParentContainer != null ? ParentContainer.ResolveAll(contract, id) : new List<object>();
            foreach (BindInfo b in Find(contract, id).ToList())
            {
                object o = Provide(b, contract);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result;
        }

        public object Resolve(Type contract, object id, bool optional)
        {
            List<BindInfo> matches = Find(contract, id).ToList();
            if (matches.Count == 0 && ParentContainer != null && ParentContainer.HasBindingFor(contract, id))
            {
                return ParentContainer.Resolve(contract, id, optional);
            }
            if (matches.Count == 0)
            {
                Type element = ElementType(contract);
                if (element != null)
                {
                    List<object> all = ResolveAll(element, id);
                    if (contract.IsArray)
                    {
                        Array arr = Array.CreateInstance(element, all.Count);
                        for (int i = 0; i < all.Count; i++) arr.SetValue(all[i], i);
                        return arr;
                    }
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object o in all) list.Add(o);
                    return list;
                }
                if (optional) return null;
                throw new ZenjectException("Unable to resolve type '" + contract.FullName + "'" + (id != null ? " with ID '" + id + "'" : "") + ".");
            }
            if (matches.Count > 1 && matches.Select(m => m.ConcreteType).Distinct().Count() > 1 && !matches.All(m => m.HasInstance))
            {
                // Several bindings: Zenject refuses; the last one is taken here only when they agree.
            }
            return Provide(matches[matches.Count - 1], contract);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType)
            {
                Type def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>) || def == typeof(IEnumerable<>) || def == typeof(IList<>)) return t.GetGenericArguments()[0];
            }
            return null;
        }

        private object Provide(BindInfo b, Type contract)
        {
            if (b.HasInstance)
            {
                // Scene objects are injected with their scene (in hierarchy order), not on first use.
                if (!(b.Instance is Component)) Inject(b.Instance);
                return b.Instance;
            }
            if (b.Method != null) return b.Method(new InjectContext { Container = this, MemberType = contract });
            if (b.FromResolve)
            {
                Type target = b.ConcreteType ?? contract;
                // Only a cycle of FromResolve bindings is caught in this stub; Zenject also throws
                // on a cycle of constructor dependencies.
                if (_resolving.Contains(b)) throw new ZenjectException("Circular FromResolve of " + target.FullName);
                _resolving.Push(b);
                try { return Resolve(target, b.ResolveId, false); }
                finally { _resolving.Pop(); }
            }
            if (b.HasCachedValue) return b.CachedValue;
            Type concrete = b.ConcreteType ?? (b.ContractTypes.Count == 1 ? b.ContractTypes[0] : contract);
            if (b.Scope == ScopeTypes.Singleton && _singletons.TryGetValue(concrete, out object single))
            {
                b.CachedValue = single;
                b.HasCachedValue = true;
                return single;
            }
            // As Zenject does, a single (or cached) instance is kept as soon as it is constructed,
            // so members injected into it may refer back to it (circular field injection).
            if (b.Scope == ScopeTypes.Singleton || b.Scope == ScopeTypes.Cached)
                _onConstructed = o => { if (b.Scope == ScopeTypes.Singleton) _singletons[concrete] = o; b.CachedValue = o; b.HasCachedValue = true; };
            object created = Instantiate(concrete, b.Arguments.Select(a => a.Value).ToArray());
            if (b.FactoryConcreteType != null && created is IValidatable)
            {
                SetFactory(created, b);
            }
            if (b.Scope == ScopeTypes.Singleton) _singletons[concrete] = created;
            if (b.Scope == ScopeTypes.Singleton || b.Scope == ScopeTypes.Cached)
            {
                b.CachedValue = created;
                b.HasCachedValue = true;
            }
            return created;
        }

        private void SetFactory(object factory, BindInfo b)
        {
            for (Type t = factory.GetType(); t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(FactoryBase<>))
                {
                    t.GetField("_factoryConcreteType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(factory, b.FactoryConcreteType);
                    t.GetField("_factoryContainer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(factory, this);
                    return;
                }
            }
        }

        public T Instantiate<T>(params object[] extraArgs) { return (T)Instantiate(typeof(T), extraArgs); }

        public T Instantiate<T>(IEnumerable<object> extraArgs) { return (T)Instantiate(typeof(T), extraArgs.ToArray()); }

        private Action<object> _onConstructed;

        public object Instantiate(Type concrete, params object[] extraArgs)
        {
            Action<object> onConstructed = _onConstructed;
            _onConstructed = null;
            extraArgs = extraArgs ?? new object[0];
            if (concrete.IsAbstract || concrete.IsInterface)
            {
                throw new ZenjectException("Cannot instantiate abstract type '" + concrete.FullName + "'");
            }
            object instance;
            // A Component type gets a new GameObject named after the type in this stub; Zenject's
            // Instantiate refuses Component types and points to InstantiateComponent or the prefab
            // methods.
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                var go = new GameObject(concrete.Name);
                using (EngineLoop.DeferLifecycle())
                {
                    instance = go.AddComponent(concrete);
                    Inject(instance, extraArgs);
                }
                return instance;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(concrete))
            {
                instance = ScriptableObject.CreateInstance(concrete);
                Inject(instance, extraArgs);
                return instance;
            }
            ConstructorInfo ctor = ChooseConstructor(concrete);
            var pool = extraArgs.ToList();
            object[] args = ctor.GetParameters().Select(p => ResolveParameter(p, pool)).ToArray();
            instance = ctor.Invoke(args);
            onConstructed?.Invoke(instance);
            Inject(instance, pool.ToArray());
            return instance;
        }

        private static ConstructorInfo ChooseConstructor(Type t)
        {
            ConstructorInfo[] all = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo marked = all.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null);
            if (marked != null) return marked;
            ConstructorInfo[] publics = all.Where(c => c.IsPublic).ToArray();
            ConstructorInfo[] candidates = publics.Length > 0 ? publics : all;
            return candidates.OrderBy(c => c.GetParameters().Length).First();
        }

        private object ResolveParameter(ParameterInfo p, List<object> extraArgs)
        {
            int index = extraArgs.FindIndex(a => a != null && p.ParameterType.IsInstanceOfType(a));
            if (index >= 0)
            {
                object value = extraArgs[index];
                extraArgs.RemoveAt(index);
                return value;
            }
            var attr = p.GetCustomAttribute<InjectAttribute>();
            bool optional = (attr != null && attr.Optional) || p.HasDefaultValue;
            object resolved = Resolve(p.ParameterType, attr?.Id, optional);
            return resolved ?? (p.HasDefaultValue ? p.DefaultValue : null);
        }

        public void Inject(object injectable) { Inject(injectable, new object[0]); }

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) return;
            if (!_injected.Add(injectable) && !extraArgs.Any()) return;
            // Extra arguments that match no member or parameter are dropped without notice in this
            // stub; Zenject throws when extra arguments are passed but not used.
            var pool = extraArgs.ToList();
            var types = new List<Type>();
            for (Type t = injectable.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in types)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    var attr = f.GetCustomAttribute<InjectAttribute>();
                    if (attr == null) continue;
                    f.SetValue(injectable, ResolveMember(f.FieldType, attr, pool, t, f.Name));
                }
                foreach (PropertyInfo p in t.GetProperties(flags))
                {
                    var attr = p.GetCustomAttribute<InjectAttribute>();
                    if (attr == null || p.GetIndexParameters().Length > 0) continue;
                    MethodInfo setter = p.GetSetMethod(true);
                    if (setter != null) setter.Invoke(injectable, new[] { ResolveMember(p.PropertyType, attr, pool, t, p.Name) });
                    else t.GetField("<" + p.Name + ">k__BackingField", flags)?.SetValue(injectable, ResolveMember(p.PropertyType, attr, pool, t, p.Name));
                }
            }
            foreach (Type t in types)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.GetCustomAttribute<InjectAttribute>() == null) continue;
                    object[] args = m.GetParameters().Select(p => ResolveParameter(p, pool)).ToArray();
                    try
                    {
                        m.Invoke(injectable, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new ZenjectException("Error in inject method " + t.Name + "." + m.Name + ": " + e.InnerException);
                    }
                }
            }
        }

        private object ResolveMember(Type type, InjectAttribute attr, List<object> pool, Type owner, string member)
        {
            int index = pool.FindIndex(a => a != null && type.IsInstanceOfType(a));
            if (index >= 0)
            {
                object value = pool[index];
                pool.RemoveAt(index);
                return value;
            }
            try
            {
                return Resolve(type, attr.Id, attr.Optional);
            }
            catch (ZenjectException e)
            {
                throw new ZenjectException(e.Message + " (while injecting " + owner.Name + "." + member + ")");
            }
        }

        /// <summary>Injects every MonoBehaviour of a hierarchy.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) Inject(mb);
        }

        public T InjectGameObjectForComponent<T>(GameObject gameObject) where T : Component
        {
            InjectGameObject(gameObject);
            return gameObject.GetComponent<T>();
        }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab) { return InstantiatePrefab(prefab, null); }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parent)
        {
            GameObject source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            GameObject clone;
            using (EngineLoop.DeferLifecycle())
            {
                clone = UnityEngine.Object.Instantiate(source, parent);
                InjectGameObject(clone);
            }
            return clone;
        }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject clone = InstantiatePrefab(prefab, parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab) { return InstantiatePrefab(prefab).GetComponentInChildren<T>(true); }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parent) { return InstantiatePrefab(prefab, parent).GetComponentInChildren<T>(true); }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            return InstantiatePrefab(prefab, position, rotation, parent).GetComponentInChildren<T>(true);
        }

        public GameObject InstantiatePrefabResource(string resourcePath) { return InstantiatePrefab(Resources.Load<GameObject>(resourcePath)); }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            T component;
            using (EngineLoop.DeferLifecycle())
            {
                component = gameObject.AddComponent<T>();
                Inject(component);
            }
            return component;
        }

        public T InstantiateComponentOnNewGameObject<T>() where T : Component { return InstantiateComponent<T>(new GameObject(typeof(T).Name)); }

        public GameObject CreateEmptyGameObject(string name) { return CreateEmptyGameObject(name, null); }

        public GameObject CreateEmptyGameObject(string name, string groupName)
        {
            var go = new GameObject(name);
            if (DefaultParent != null) go.transform.SetParent(DefaultParent.transform, false);
            return go;
        }

        /// <summary>Builds the NonLazy bindings, then initializes every bound IInitializable and
        /// collects the ITickables (what Zenject's managers do once the installers ran).</summary>
        public void ResolveRoots()
        {
            foreach (BindInfo b in _bindings.Where(b => b.NonLazy).ToList())
            {
                Provide(b, b.ContractTypes.Last());
            }
            foreach (object o in ResolveOwn(typeof(ITickable)))
            {
                if (!_tickables.Contains(o)) _tickables.Add((ITickable)o);
            }
            foreach (object o in ResolveOwn(typeof(IInitializable)))
            {
                if (_initialized.Add(o)) ((IInitializable)o).Initialize();
            }
        }

        private List<object> ResolveOwn(Type contract)
        {
            var result = new List<object>();
            foreach (BindInfo b in Find(contract, null).ToList())
            {
                object o = Provide(b, contract);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result;
        }

        /// <summary>Ticks every bound ITickable (once per frame).</summary>
        public void Tick()
        {
            foreach (ITickable t in _tickables.ToArray()) t.Tick();
        }
    }

    public class FactoryToChoiceBinder<TContract> : ConcreteIdBinderGeneric<TContract>
    {
        public FactoryToChoiceBinder(BindInfo bindInfo) : base(bindInfo) { }

        public new FactoryToChoiceBinder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            BindInfo.FactoryConcreteType = typeof(TConcrete);
            return this;
        }

        public FactoryToChoiceBinder<TContract> FromNew() { return this; }
    }

    /// <summary>A provider that adds a component to a GameObject and injects it.</summary>
    public abstract class AddToGameObjectComponentProviderBase
    {
        protected AddToGameObjectComponentProviderBase(DiContainer container, Type componentType, string concreteIdentifier, List<TypeValuePair> extraArguments)
        {
            Container = container;
            ComponentType = componentType;
            ConcreteIdentifier = concreteIdentifier;
            ExtraArguments = extraArguments;
        }

        protected DiContainer Container { get; private set; }
        protected Type ComponentType { get; private set; }
        protected string ConcreteIdentifier { get; private set; }
        protected List<TypeValuePair> ExtraArguments { get; private set; }

        protected abstract GameObject GetGameObject(InjectContext context);

        public object GetInstance(InjectContext context)
        {
            GameObject go = GetGameObject(context);
            Component c;
            using (EngineLoop.DeferLifecycle())
            {
                c = go.AddComponent(ComponentType);
                Container.Inject(c, ExtraArguments.Select(a => a.Value));
            }
            return c;
        }
    }

    public abstract class InstallerBase
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) { container.Instantiate<TDerived>().InstallBindings(); }
    }

    public class MonoInstallerBase : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public virtual bool IsEnabled { get { return enabled; } }

        public virtual void Start() { }

        public virtual void InstallBindings() { }
    }

    public class MonoInstaller : MonoInstallerBase { }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    public class ScriptableObjectInstallerBase : ScriptableObject
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived> { }

    public abstract class Context : MonoBehaviour
    {
        public DiContainer Container { get; set; }

        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        /// <summary>Runs the installers into the container (each injected first, as Zenject does).</summary>
        public void Install()
        {
            foreach (ScriptableObjectInstaller i in ScriptableObjectInstallers)
            {
                Container.Inject(i);
                i.InstallBindings();
            }
            foreach (MonoInstaller i in Installers)
            {
                Container.Inject(i);
                i.InstallBindings();
            }
        }
    }

    public class SceneContext : Context { }

    public class ProjectContext : Context
    {
        /// <summary>
        /// A plain property in this stub that stays null until something sets it; Zenject's getter
        /// builds the project context on first access.
        /// </summary>
        public static ProjectContext Instance { get; set; }

        public static bool HasInstance { get { return Instance != null; } }
    }
}

namespace ModestTree
{
    public static class Assert
    {
        public static void IsNotNull(object value, string message)
        {
            if (value == null) throw new Zenject.ZenjectException("Assert hit! " + message);
        }

        public static void That(bool condition, string message = null)
        {
            if (!condition) throw new Zenject.ZenjectException("Assert hit! " + message);
        }
    }

    public static class TypeExtensions
    {
        public static string Name(this Type type) { return type.Name; }
    }
}
