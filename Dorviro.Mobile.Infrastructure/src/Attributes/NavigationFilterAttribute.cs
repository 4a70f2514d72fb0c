/*
 * Attribute, usable several times on one class, that names a navigation filter type and its run
 * order; ApplicationLoader reads these from a module type and runs the filters in ascending Order,
 * with 100 as the default.
 */
using System;
using System.Reflection;
using Dorviro.Mobile.Core.Filters;

namespace Dorviro.Mobile.Infrastructure.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class NavigationFilterAttribute : Attribute
    {
        public NavigationFilterAttribute(Type filterType, int order = 100)
        {
            FilterType = filterType;
            Order = order;

            // The check runs when the attribute is built through reflection, so a type that is not
            // a filter fails at that point.
            if (!typeof(INavigationFilter).GetTypeInfo().IsAssignableFrom(filterType.GetTypeInfo()))
            {
                throw new Exception($"Type '{filterType.Name}' must implement INavigationFilter interface");
            }
        }

        public int Order { get; protected set; }
        
        public Type FilterType { get; protected set; }
    }
}
