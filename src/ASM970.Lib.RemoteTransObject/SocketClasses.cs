namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Socket definitions
    /// </summary>
    public static class SocketClasses
    {
        /// <summary>
        /// Internet mode state
        /// </summary>
        public enum INET_MODE
        {
            /// <summary>Stopped</summary>
            INET_MODE_STOP = 0,
        }
    }
}
