namespace ASM970.Lib.Common
{
    /// <summary>
    /// Device type
    /// </summary>
    public enum DEVICE_TYPE
    {
        /// <summary>ASM70</summary>
        ASM70,
        /// <summary>X70</summary>
        X70,
    }
}
