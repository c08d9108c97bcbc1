namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Error notice
    /// </summary>
    public class clsErrorNotification
    {
        /// <summary>Error occurred</summary>
        public int OccurredError { get; set; }

        /// <summary>Error code (short)</summary>
        public int ErrorCode { get; set; }

        /// <summary>Error message</summary>
        public string ErrorMes { get; set; }

        /// <summary>Error code (full)</summary>
        public int ErrorCodeFull { get; set; }
    }
}
