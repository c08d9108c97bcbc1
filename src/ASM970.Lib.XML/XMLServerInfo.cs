using System;
using System.Data;
using System.Globalization;

namespace ASM970.Lib.XML
{
    /// <summary>
    /// Server information of the recorders.
    /// </summary>
    public static class XMLServerInfo
    {
        /// <summary>
        /// Camera ID of an ASR500 channel.
        /// camIds is the table handed to UserView.updateASR500CamID; its columns are
        /// IPAddress (recorder address), Channel (channel number) and CameraID (camera ID).
        /// </summary>
        /// <param name="ch">Channel number</param>
        /// <param name="ip">IP address of the recorder</param>
        /// <param name="camIds">Camera ID table</param>
        /// <returns>Camera ID; an empty string when the table is null or has no such row</returns>
        public static string getASR500CameraID(short ch, string ip, DataTable camIds)
        {
            if (camIds == null)
            {
                return string.Empty;
            }

            string channel = ch.ToString(CultureInfo.InvariantCulture);
            foreach (DataRow row in camIds.Rows)
            {
                if (string.Equals(Convert.ToString(row["IPAddress"], CultureInfo.InvariantCulture), ip)
                    && Convert.ToString(row["Channel"], CultureInfo.InvariantCulture) == channel)
                {
                    return Convert.ToString(row["CameraID"], CultureInfo.InvariantCulture);
                }
            }
            return string.Empty;
        }
    }
}
