// Stand-in for Prism (Prism.Core / Prism.Forms): the dependency container that App fills in
// RegisterTypes and that builds view models by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        /// <summary>
        /// Makes the page reachable by name (its class name unless one is given).
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterInstance<T>(T instance);
    }

    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);
    }

    /// <summary>
    /// Registered services are singletons (built once, with the longest public constructor);
    /// unregistered classes, such as view models, are built anew on each Resolve.
    /// </summary>
    internal class PrismContainer : IContainerRegistry, IContainerProvider
    {
        /// <summary>
        /// The container of the running PrismApplication, used by ViewModelLocator.
        /// </summary>
        internal static PrismContainer Current { get; set; }

        private readonly Dictionary<Type, Type> singleton = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> istanze = new Dictionary<Type, object>();

        internal Dictionary<string, Type> Pagine { get; } = new Dictionary<string, Type>();

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            Pagine[name ?? typeof(TView).Name] = typeof(TView);
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            singleton[typeof(TFrom)] = typeof(TTo);
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            istanze[typeof(T)] = instance;
            return this;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type) => Resolve(type, null);

        /// <summary>
        /// Builds type; a constructor parameter of the type of extra (e.g. the page's
        /// INavigationService) receives extra.
        /// </summary>
        internal object Resolve(Type type, object extra)
        {
            if (extra != null && type.IsInstanceOfType(extra))
                return extra;
            if (istanze.TryGetValue(type, out var istanza))
                return istanza;
            if (singleton.TryGetValue(type, out var implementazione))
            {
                istanza = Costruisci(implementazione, null);
                istanze[type] = istanza;
                return istanza;
            }
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
            return Costruisci(type, extra);
        }

        private object Costruisci(Type type, object extra)
        {
            var costruttore = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var argomenti = costruttore.GetParameters().Select(p => Resolve(p.ParameterType, extra)).ToArray();
            return costruttore.Invoke(argomenti);
        }
    }
}
