namespace ASM970.monitor.InformationBar
{
    /// <summary>
    /// Play icon state
    /// </summary>
    public enum PlayIconState
    {
        /// <summary>Playing</summary>
        START = 1,
        /// <summary>Stopped</summary>
        STOP = 6,
        /// <summary>Paused</summary>
        PAUSE = 7,
    }
}
