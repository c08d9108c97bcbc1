namespace ASM970.monitor.InformationBar
{
    /// <summary>
    /// Play icon state
    /// </summary>
    public enum PlayIconState
    {
        /// <summary>Playing</summary>
        START,
        /// <summary>Stopped</summary>
        STOP,
        /// <summary>Paused</summary>
        PAUSE,
    }
}
