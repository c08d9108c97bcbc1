/*
 * Declares a parameterless void callback; invokers pass nothing and receive nothing.
 */
namespace ASM970.monitor.ImageWindow
{
    public delegate void FaceTrackCancelDelegate();
}
