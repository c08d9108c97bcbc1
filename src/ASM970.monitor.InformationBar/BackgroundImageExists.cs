namespace ASM970.monitor.InformationBar
{
    /// <summary>
    /// Background image state
    /// </summary>
    public enum BackgroundImageExists
    {
        /// <summary>Normal</summary>
        Normal,
    }
}
