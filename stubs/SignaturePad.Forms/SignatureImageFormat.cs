// Stand-in for SignaturePad.Forms' SignatureImageFormat (assembly SignaturePad.Forms).
namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png
    }
}
