namespace ASM970.monitor.ImageWindow
{
    public enum FISHEYEJPEGIMAGETYPE
    {
        NONE = 0,        // 00 - None
        PANORAMA = 1,    // 01 - ﾊﾟﾉﾗﾏ
        PTZ = 2,         // 10 - Panning, Tilting, Zooming
        FISHEYE = 3,     // 11 - Fish Eye
        /// <summary>
        /// OTHER is 4, outside the two-bit range the values above occupy.
        /// </summary>
        OTHER = 4,       // OTHER IMAGE
    }
}
