namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Area of a drag zoom
    /// </summary>
    public class ClsDragZoom
    {
        /// <summary>Start position</summary>
        public Position StartPosition { get; set; }

        /// <summary>End position</summary>
        public Position EndPosition { get; set; }
    }
}
