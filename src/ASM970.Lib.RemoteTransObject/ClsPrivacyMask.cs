using System.Collections.Generic;

namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Privacy masks of a camera channel
    /// </summary>
    public class ClsPrivacyMask
    {
        /// <summary>IP address</summary>
        public string IPAddress { get; set; }

        /// <summary>Channel</summary>
        public int Channel { get; set; }

        /// <summary>Image size the mask positions refer to</summary>
        public Position AspectRate { get; set; }

        /// <summary>Mask areas</summary>
        public List<MaskingData> MaskingDataList { get; set; } = new List<MaskingData>();
    }
}
