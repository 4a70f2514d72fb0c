// Stand-in for Xamarin.Forms.Platform.Android's EditorRenderer: an Editor shown in an EditText that holds its text.
namespace Xamarin.Forms.Platform.Android
{
    public class EditorRenderer : InputViewRenderer<Editor>
    {
    }
}
