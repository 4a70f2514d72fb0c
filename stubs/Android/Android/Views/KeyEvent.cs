// Stand-in for Android.Views.KeyEvent, KeyEventActions and Keycode (Mono.Android): a key press as a view receives it.
namespace Android.Views
{
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Del = 67
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }
}
