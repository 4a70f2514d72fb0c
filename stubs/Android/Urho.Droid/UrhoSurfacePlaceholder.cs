// Stand-in for Urho.Droid's UrhoSurfacePlaceholder (UrhoSharp): the native view a Urho application is shown in;
// Show creates the application with its options.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Urho.Droid
{
    public class UrhoSurfacePlaceholder : Android.Views.ViewGroup
    {
        public UrhoSurfacePlaceholder(Context context)
            : base(context)
        {
        }

        public Task<TApplication> Show<TApplication>(ApplicationOptions options)
            where TApplication : Application
        {
            return Task.FromResult((TApplication)Activator.CreateInstance(typeof(TApplication), options));
        }
    }
}
