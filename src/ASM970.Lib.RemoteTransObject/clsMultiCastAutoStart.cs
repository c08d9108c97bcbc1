using System.Collections.Generic;

namespace ASM970.Lib.RemoteTransObject
{
    /// <summary>
    /// Multicast auto start settings
    /// </summary>
    public class clsMultiCastAutoStart
    {
        /// <summary>Streams with multicast (bit n-1 = stream n)</summary>
        public int MultiCastAS { get; set; }

        /// <summary>Streams with iPROS support by model (bit n-1 = stream n)</summary>
        public Dictionary<string, int> IPROSUPPORT { get; set; } = new Dictionary<string, int>();
    }
}
