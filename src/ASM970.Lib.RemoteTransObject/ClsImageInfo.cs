namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Image information of a camera channel
    /// </summary>
    public class ClsImageInfo
    {
        /// <summary>IP address</summary>
        public string IPAddress { get; set; }

        /// <summary>Channel</summary>
        public int Channel { get; set; }

        /// <summary>Model</summary>
        public string Model { get; set; }

        /// <summary>Fisheye image mode</summary>
        public int ImageMode { get; set; }

        /// <summary>JPEG image type (0 unknown, 1 circle, 2 crop, 3 normal)</summary>
        public int ImageType { get; set; }

        /// <summary>Installation method (0 ceiling, 1 wall, 2 upside down)</summary>
        public int InstallationMethod { get; set; }
    }
}
