using System;
using Dorviro.Mobile.Core.Services.IoC;
using Locator = Splat.Locator;

namespace Dorviro.Mobile.Core
{
    /// <summary>
    /// Resolves what Bootstrap registered; an unregistered type gives null.
    /// </summary>
    public class DependencyResolver : IDependencyResolver
    {
        public static IDependencyResolver Current { get; } = new DependencyResolver();

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type type)
        {
            return Locator.Current.GetService(type);
        }
    }
}
