/*
 * Declares a callback taking raw image bytes and opeNo, and returning a boolean.
 */
namespace ASM970.monitor.ImageWindow
{
    public delegate bool UCSetFaceImageCallDelegate(byte[] imageSource, int opeNo);
}
