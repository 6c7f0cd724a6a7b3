using System;
using System.Collections.Generic;

namespace Pritebex.Toolkit
{
    /// <summary>
    /// The registry behind ServiceLocator. Each service type maps to one instance: either the one
    /// given, or one created from the implementation type on first request and kept.
    /// </summary>
    public static class Services
    {
        private static readonly object _sync = new object();
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();

        public static void Register<T>(T instance)
        {
            lock (_sync)
            {
                _types.Remove(typeof(T));
                _instances[typeof(T)] = instance;
            }
        }

        public static void Register<TService, TImpl>() where TImpl : TService
        {
            lock (_sync)
            {
                _instances.Remove(typeof(TService));
                _types[typeof(TService)] = typeof(TImpl);
            }
        }

        /// <summary>
        /// Null when the type was never registered.
        /// </summary>
        internal static object Resolve(Type serviceType)
        {
            lock (_sync)
            {
                object instance;
                if (_instances.TryGetValue(serviceType, out instance))
                {
                    return instance;
                }

                Type implementationType;
                if (!_types.TryGetValue(serviceType, out implementationType))
                {
                    return null;
                }

                instance = Activator.CreateInstance(implementationType, true);
                _types.Remove(serviceType);
                _instances[serviceType] = instance;
                return instance;
            }
        }
    }

    public static class ServiceLocator
    {
        /// <summary>
        /// The registered instance of T, or null (default) when T is not registered.
        /// </summary>
        public static T GetInstance<T>()
        {
            var instance = Services.Resolve(typeof(T));
            return instance == null ? default(T) : (T)instance;
        }
    }
}
