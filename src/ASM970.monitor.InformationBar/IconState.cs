namespace ASM970.monitor.InformationBar
{
    /// <summary>
    /// Icon state
    /// </summary>
    public enum IconState
    {
        /// <summary>Multi play</summary>
        MultiPlay = 0,
    }
}
