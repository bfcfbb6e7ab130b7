// Replaces Unity.ServiceLocation's UnityServiceLocator: a CommonServiceLocator IServiceLocator that
// resolves through a Unity container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Unity.ServiceLocation
{
    public class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer container;

        public UnityServiceLocator(IUnityContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) => container.Resolve(serviceType, key);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => container.ResolveAll(serviceType);
    }
}
