using System;

namespace Dorviro.Mobile.Core.Services.IoC
{
    public interface IDependencyResolver
    {
        T Get<T>();

        /// <summary>
        /// Non-generic form for types known only at run time.
        /// </summary>
        object Get(Type type);
    }
}
