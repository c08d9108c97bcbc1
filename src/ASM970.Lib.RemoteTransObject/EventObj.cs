namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Event notice
    /// </summary>
    public class EventObj
    {
        /// <summary>
        /// Kind of event
        /// </summary>
        public enum EventKind
        {
            /// <summary>Error notice</summary>
            ERROR_NOTICE,
        }

        /// <summary>Kind of event</summary>
        public EventKind EventNo { get; set; }

        /// <summary>Error notice</summary>
        public clsErrorNotification ErrorNotice { get; set; }
    }
}
