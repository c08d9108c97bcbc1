/*
 * Internal enum of device kinds with explicit values, and ASR500 breaks the 0–4 sequence.
 */
namespace ASM970.monitor.ImageWindow
{
#pragma warning disable 1591
    enum PsapiDeviceType
    {
        HD3XX = 0,
        NWDR = 1,
        CAMERA = 2,
        ENCODER = 3,
        HD6XX = 4,
        ASR500 = 500,
    }
#pragma warning restore 1591
}
