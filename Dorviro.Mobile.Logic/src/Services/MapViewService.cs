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
                var fullType = $"Dorviro.Mobile.Logic.PageFieldsViews.{name}";
                var typeName = Type.GetType(Assembly.CreateQualifiedName("Dorviro.Mobile.Logic, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", fullType));
                var instance = Activator.CreateInstance(typeName);
                return instance as View;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
