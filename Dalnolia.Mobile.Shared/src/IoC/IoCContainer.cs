using System;
using System.Collections.Generic;
using Autofac;
using Autofac.Core;

namespace Dalnolia.Mobile.IoC
{
    /// <summary>
    ///     The application's container over Autofac. Registrations are collected as they come (the platform
    ///     registers its device services before the App exists, the modules after it) and the container is
    ///     built on the first resolve; a registration made after that rebuilds it, and a later registration
    ///     of a service wins.
    /// </summary>
    public sealed class IoCContainer
    {
        private readonly List<Action<ContainerBuilder>> _registrations = new List<Action<ContainerBuilder>>();
        private readonly object _lock = new object();
        private IContainer _container;

        public static IoCContainer Instance { get; } = new IoCContainer();

        private IoCContainer()
        {
        }

        public void Register<TInterface, TImplementation>() where TImplementation : class, TInterface
        {
            Add(builder => builder.RegisterType<TImplementation>().As<TInterface>());
        }

        public void RegisterSingleton<TInterface, TImplementation>() where TImplementation : class, TInterface
        {
            Add(builder => builder.RegisterType<TImplementation>().As<TInterface>().SingleInstance());
        }

        public void RegisterTypes(params Type[] types)
        {
            Add(builder =>
            {
                foreach (var type in types)
                    builder.RegisterType(type).AsSelf();
            });
        }

        public void RegisterModule(IModule module)
        {
            Add(builder => builder.RegisterModule(module));
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            return GetContainer().Resolve(type);
        }

        private void Add(Action<ContainerBuilder> registration)
        {
            lock (_lock)
            {
                _registrations.Add(registration);
                _container = null;
            }
        }

        private IContainer GetContainer()
        {
            lock (_lock)
            {
                if (_container == null)
                {
                    var builder = new ContainerBuilder();
                    foreach (var registration in _registrations)
                        registration(builder);
                    _container = builder.Build();
                }

                return _container;
            }
        }
    }
}
