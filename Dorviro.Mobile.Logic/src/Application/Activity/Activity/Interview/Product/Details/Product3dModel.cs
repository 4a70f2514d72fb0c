using System;
using Urho;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Product.Details
{
    /// <summary>
    /// The Urho application behind the product's 3D view. The page hands it the model and texture
    /// before the surface starts it; no scene is built, so starting only reports that it rendered.
    /// </summary>
    public class Product3dModel : Urho.Application
    {
        private static Tuple<string, string> _package;

        public static bool Is3dEnabled { get; set; }

        public static Action SceneRendered { get; set; }

        public Product3dModel(ApplicationOptions options) : base(options)
        {
        }

        /// <summary>
        /// Item1 is the model URL, Item2 the texture URL.
        /// </summary>
        public static void SetPackage(Tuple<string, string> package)
        {
            _package = package;
        }

        protected override void Start()
        {
            SceneRendered?.Invoke();
        }
    }
}
