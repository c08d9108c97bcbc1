namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Position (X, Y)
    /// </summary>
    public class Position
    {
        /// <summary>X</summary>
        public int PosX { get; set; }

        /// <summary>Y</summary>
        public int PosY { get; set; }
    }
}
