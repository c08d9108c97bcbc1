/*
 * Enumerates selection states, and each Alm value sits exactly 2 above its plain counterpart.
 */
namespace ASM970.monitor.ImageWindow
{
    /// <summary>選択状態定義</summary>
    public enum SelectMode
    {
        nonSelect    = 0,
        Select       = 1,
        AlmNonSelect = 2,
        AlmSelect    = 3,
    }
}
