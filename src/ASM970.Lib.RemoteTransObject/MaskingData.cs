namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// One privacy mask area
    /// </summary>
    public class MaskingData
    {
        /// <summary>Mask ID</summary>
        public int MaskID { get; set; }

        /// <summary>Mask colour</summary>
        public int Color { get; set; }

        /// <summary>Top-left position</summary>
        public Position MaskTop { get; set; }

        /// <summary>Bottom-right position</summary>
        public Position MaskBottom { get; set; }
    }
}
