/*
 * Creates a Xamarin.Forms view from a class name by looking the type up in the PageFieldsViews
 * namespace of the Dorviro.Mobile.Logic assembly and calling its parameterless constructor. The
 * result is null when the type is not found, cannot be created, or is not a View.
 */
using System;
using Xamarin.Forms;
using System.Reflection;

namespace Dorviro.Mobile.Logic.Services
{
    public static class MapViewService
    {
        public static View GetView(string name)
        {
            try
            {
                var fullTypeName = $"Dorviro.Mobile.Logic.PageFieldsViews.{name}";
                var type = Type.GetType(Assembly.CreateQualifiedName("Dorviro.Mobile.Logic, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", fullTypeName));
                var instance = Activator.CreateInstance(type);
                return instance as View;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
