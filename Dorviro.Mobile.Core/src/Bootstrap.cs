using System;
using Dorviro.Mobile.Core.Services.IoC;
using Locator = Splat.Locator;

namespace Dorviro.Mobile.Core
{
    /// <summary>
    /// Registration facade over the Splat locator, so services registered here are also found
    /// through Locator.Current.GetService.
    /// </summary>
    public static class Bootstrap
    {
        /// <summary>
        /// Every Get builds a new instance with the factory.
        /// </summary>
        public static void Register<T>(Func<IDependencyResolver, T> factory)
        {
            Locator.CurrentMutable.Register(() => factory(DependencyResolver.Current), typeof(T));
        }

        /// <summary>
        /// The factory runs on the first Get; later Gets share that instance.
        /// </summary>
        public static void RegisterSingleton<T>(Func<IDependencyResolver, T> factory)
        {
            Splat.DependencyResolverMixins.RegisterLazySingleton(Locator.CurrentMutable, () => factory(DependencyResolver.Current), typeof(T));
        }
    }
}
