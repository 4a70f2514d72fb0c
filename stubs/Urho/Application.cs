// Stand-in for UrhoSharp's Urho.Application: no engine and no scene, only the running application's life:
// Run makes it the current, active one and calls Start, which a derived application overrides; Exit ends it.
namespace Urho
{
    public class Application
    {
        public Application(ApplicationOptions options)
        {
        }

        public static Application Current { get; private set; }

        public static bool HasCurrent => Current != null;

        public bool IsActive { get; private set; }

        public int Run()
        {
            Current = this;
            IsActive = true;
            Start();
            return 0;
        }

        public void Exit()
        {
            IsActive = false;
            if (Current == this)
                Current = null;
        }

        protected virtual void Start()
        {
        }
    }
}
