/*
 * Saves still images, sets decoder limits, draws OSD text, recolours the alarm border, title bar
 * and view border, reads device frame times, opens connections and applies privacy masks for one
 * video view. ASR500 devices go through userEvAPI with windowsFormsHost2; the other device types
 * go through the UserPsapi control hosted in windowsFormsHost1. When the view is in multi-play,
 * the save and frame-time paths first ask outside handlers or ASR500MonitorInfo whether a shared
 * monitor owns this view, and use it if so. setPSAPI and savePSAPISettingData move connection
 * fields between the view and a ClsPSAPISetting, in opposite directions. Privacy masks flow from
 * PrivacyMaskInView into MaskData and are scaled to the host size by getMaskPosition before
 * BoxOperation draws them and MaskVisible records them.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using ASM970.Lib.WriteLog;
using ASM970.Lib.RemoteTransObject;
using ASM970.monitor.WriteLog;
using System.Text.RegularExpressions;

using ASM970.Lib.Common;
using ASM970.Lib.ResolveHost;
using ASM970.Lib.ipropsapi;
using System.Globalization;
using ASM970.monitor.InformationBar;



namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// UserView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : UserControl
    {
         /// <summary>
        /// סJPEG摜
        /// </summary>
        /// <param name="fileName">ۑJPEGt@C(t[pX)</param>
        /// <returns>
        /// OK-O0
        /// NG-O0ȊO
        /// </returns>
        public int SaveJpegImage(string fileName)
        {
            // Stays -1 and is returned without logging when the needed host has no child or
            // fileName is null or empty.
            int ret = -1;
            // ASR500 views save through userEvAPI, which requires windowsFormsHost2 to host a
            // child; every other device type uses the UserPsapi control in windowsFormsHost1.
            if (this.DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // The save is delegated only in multi-play mode and only when a save
                        // handler is subscribed; in every other case userEvAPI saves directly.
                        if (getPlayIconState == (int)IconState.MultiPlay
                            && _evSaveImage != null)
                        {//MultiLiveMonitor

                            // The flag is cleared before the check event is raised, so it can be
                            // true only if a handler sets it during this call. A value left over
                            // from an earlier call would otherwise send the save to the event with
                            // no handler confirming it.
                            this.ASR500MulitLiveMonitorInfoRegisterd = false;
                            if (_evCheckMonitorInfoRegisterd != null)
                                this._evCheckMonitorInfoRegisterd(this, new EventArgs());

                            // Once the save event returns, ERROR_SUCCESS is reported; any result
                            // the handler produced is not seen here.
                            if (this.ASR500MulitLiveMonitorInfoRegisterd)
                            {
                                this._evSaveImage(this, new EventArgsString(fileName));
                                ret = ERROR_SUCCESS;
                            }
                            else
                            {
                                // No shared monitor claimed this view, so the view's own player
                                // saves the image even in multi-play.
                                ret = this.userEvAPI.SaveImage(fileName);
                            }
                        }
                        else
                        {
                            ret = this.userEvAPI.SaveImage(fileName);
                        }

                        this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " SaveImage fileName:[" + fileName + "] ret:[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
                    }
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // The hosted child is cast to UserPsapi, so a child of any other type
                        // throws InvalidCastException here.
                        ret = ((UserPsapi)windowsFormsHost1.Child).SaveJpegImage(fileName);
                        this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " SaveJpegImage fileName:[" + fileName + "] ret:[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// סBITMAP摜
        /// </summary>
        /// <param name="fileName">ۑBITMAPt@C(t[pX)</param>
        /// <returns>
        /// OK-O0
        /// NG-O0ȊO
        /// </returns>
        public int SaveBitmapImage(string fileName)
        {
            // Same control flow as SaveJpegImage. The ASR500 branch calls the same
            // userEvAPI.SaveImage with the given name, and only the UserPsapi branch calls a
            // bitmap-specific method.
            int ret = -1;
            if (this.DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        if (getPlayIconState == (int)IconState.MultiPlay
                            && _evSaveImage != null)
                        {//MultiLiveMonitor

                            this.ASR500MulitLiveMonitorInfoRegisterd = false;
                            if (_evCheckMonitorInfoRegisterd != null)
                                this._evCheckMonitorInfoRegisterd(this, new EventArgs());

                            if (this.ASR500MulitLiveMonitorInfoRegisterd)
                            {
                                this._evSaveImage(this, new EventArgsString(fileName));
                                ret = ERROR_SUCCESS;
                            }
                            else
                            {
                                ret = this.userEvAPI.SaveImage(fileName);
                            }
                        }
                        else
                        {
                            ret = this.userEvAPI.SaveImage(fileName);
                        }

                        this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " SaveImage fileName:[" + fileName + "] ret:[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
                    }
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        ret = ((UserPsapi)windowsFormsHost1.Child).SaveBitmapImage(fileName);
                        this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " SaveBitmapImage fileName:[" + fileName + "] ret:[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// H.264decode̍ő
        /// </summary>
        /// <param name="id">\[ID: 0: L1080, 1: L720, 2: L480, 3: L240, 4: M720, 5: M480, 6: M240, 7: S480, 8: S240, 9: S240_2]</param>
        /// <param name="resolution">
        /// 𑜓
        /// 480̓VOpX}XX480(1080L),720(720L/720M/),480(480L/720M/480M/480S),240(240L/240M/240S)
        /// 720̓VOpX}XX720(720L/720M),480(480L/720M/480M/480S),240(240L/240M/240S)
        /// 1080̓VOpX}XX1080(1080L), 720(720L/720M/), 480(480L/720M/480M/480S), 240(240L/240M/240S)
        /// </param>
        /// <param name="maxframe">ő̃t[[1 ĝ120,176x144̏ꍇ٤]</param>
        /// <returns>
        /// OK-O0
        /// NG-O0ȊO
        /// </returns>
        public int SetH264DecMaxRate(int id, int resolution, int maxframe)
        {
            // ASR500 views report success without changing anything, because the setting only
            // reaches the UserPsapi control.
            if (this.DeviceType == DeviceType_ASR500)
            {
                return ERROR_SUCCESS;
            }

            int ret = -1;
            // Returns -1 when no UserPsapi control is hosted; otherwise the control's own result
            // is passed back unchanged.
            if (windowsFormsHost1.Child != null)
            {
                ret = ((UserPsapi)windowsFormsHost1.Child).SetH264DecMaxRate(id, resolution, maxframe);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " SetH264DecMaxRate id:[" + id.ToString(CultureInfo.InvariantCulture) + "] resolution:[" + resolution.ToString(CultureInfo.InvariantCulture) + "] maxframe:[" + maxframe.ToString(CultureInfo.InvariantCulture) + "] ret:[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
            }
            return ret;
        }
        /// <summary>
        /// view OSDݒ
        /// </summary>
        public void setOSDonView(int Id, string str)
        {
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " setOSDonView Id[" + Id.ToString() + "] str[" + str + "]", LogLevel.DEBUG);
            GetTitle(Id);

            // Any pending retry timer for this slot is stopped first, so a queued retry of older
            // text cannot overwrite the new text. Id 1 uses the text-info timer, Id 2 the
            // screen-ID timer, and every other Id the camera-title timer.
            switch (Id)
            {
                case 1:
                    if (TextInfoOSDTimer.IsEnabled)
                    {
                        TextInfoOSDTimer.Stop();
                    }
                    break;
                case 2:
                    if (ScreenIDOSDTimer.IsEnabled)
                    {
                        ScreenIDOSDTimer.Stop();
                    }
                    break;
                default:
                    if (CameraTitleOSDTimer.IsEnabled)
                    {
                        CameraTitleOSDTimer.Stop();
                    }
                    break;
            }

            if (windowsFormsHost1.Child != null)
            {
                // Rows are stacked up from the bottom of the host, each osdFontSize + 5 pixels
                // tall. For example, with height 480 and font 20: Id 1 gives 480 - 25*3 = 405, Id
                // 2 gives 430, Id 3 gives 455, and Id 0 gives 380.
                int yPos = (int)windowsFormsHost1.ActualHeight - (5 + osdFontSize) * (4 - Id);
                // A host too short for the row gives a negative yPos; then nothing is drawn and no
                // retry is scheduled.
                if (yPos >= 0)
                {
                    // Draws white Arial text at x = 0 in the requested slot; the last two
                    // arguments are passed as zero.
                    int ret = TitleOperation(Id, 1, str, 0, yPos, 0, "Arial", osdFontSize, 0xffffff, 0 /*ARGB*/, 0/*alpha*/);

                    if (ret != ERROR_SUCCESS)
                    {
                        // Combines the digits above the ten-millions place with the last three
                        // digits, with signs kept by C# truncating division. For example, ret
                        // -10000003 gives -1000 + -3 = -1003, while ret -1003 gives 0 + -3 = -3.
                        int Result = ret / 10000000 * 1000 + ret % 1000;
                        // Only this combined code schedules a retry; every other failure leaves
                        // the OSD slot as it is.
                        if (Result == -1003)
                        {
                            // The text and its computed position travel to the slot's timer
                            // through Tag, and that slot's retry counter restarts at 1.
                            OSDInfo osd = new OSDInfo();
                            osd.yPos = yPos;
                            osd.text = str;
                            switch (Id)
                            {
                                case 1:
                                    nTextInfoRetryCount = 1;
                                    TextInfoOSDTimer.Tag = osd;
                                    TextInfoOSDTimer.Start();
                                    break;
                                case 2:
                                    nScreenIDRetryCount = 1;
                                    ScreenIDOSDTimer.Tag = osd;
                                    ScreenIDOSDTimer.Start();
                                    break;
                                default:
                                    nCameraTitleRetryCount = 1;
                                    CameraTitleOSDTimer.Tag = osd;
                                    CameraTitleOSDTimer.Start();
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // After a successful draw the slot's retry counter goes back to 0.
                        switch (Id)
                        {
                            case 1:
                                nTextInfoRetryCount = 0;
                                break;
                            case 2:
                                nScreenIDRetryCount = 0;
                                break;
                            default:
                                nCameraTitleRetryCount = 0;
                                break;
                        }
                    }
                }
            }
        }

        public void AlarmColorChange(string str)
        {
            try
            {
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " AlarmColorChange str[" + str + "]", LogLevel.DEBUG);
                
                // "%23" is the percent-encoded form of '#', so an input such as "%2300ff00"
                // becomes "#00ff00", a form ColorConverter accepts.
                if (str.Contains("%23"))
                { str = str.Replace("%23", "#"); }
                
                Color cAlarmColor = new Color();
                //#00ff00

                ColorConverter cvConvert = new ColorConverter();
                // A null str already throws at Contains, and text ColorConverter cannot parse
                // throws here. Both are caught below, so the border keeps its old brush and only
                // an error is logged.
                cAlarmColor = (Color)cvConvert.ConvertFrom(str);

                SolidColorBrush scbAlarmColor = new SolidColorBrush();
                scbAlarmColor.Color = cAlarmColor;

                // The new brush replaces the alarm border's brush; nothing else in the view
                // changes.
                UsrView.AlarmBorder.BorderBrush = scbAlarmColor;

                scbAlarmColor = null;
                cvConvert = null;

            }
            catch (Exception e)
            {
                lOutLog.OutputLog("[ERROR][usrViewWpf]viewNum:" + this.viewNum.ToString() + " AlarmColorChange:" + e.Message, LogLevel.ERROR);
            }
        }

        public void InformationBarColorChange(string str)
        {
            try
            {
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " InformationBarColorChange str[" + str + "]", LogLevel.DEBUG);

                // Same decoding and parsing as AlarmColorChange, but the colour is applied to the
                // title bar instead.
                if (str.Contains("%23"))
                { str = str.Replace("%23", "#"); }

                Color cAlarmColor = new Color();
                //#00ff00

                ColorConverter cvConvert = new ColorConverter();
                // Parse failures are caught below and leave the title colour unchanged.
                cAlarmColor = (Color)cvConvert.ConvertFrom(str);

                SolidColorBrush scbAlarmColor = new SolidColorBrush();
                scbAlarmColor.Color = cAlarmColor;

                // #6783 OSDɂēǂ߂邩߂Ȃ̂ŁA{I Info̕FύXĂB
                // @7/7 WNo̒ɂ͏ĂB
                UsrViewTitle.UCTitleColor = scbAlarmColor;
            }
            catch (Exception e)
            {
                lOutLog.OutputLog("[ERROR][usrViewWpf]viewNum:" + this.viewNum.ToString() + " InformationBarColorChange:" + e.Message, LogLevel.ERROR);
            }
        }

        public void InformationFontColorChange(bool normal)
        {
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " InformationFontColorChange bool[" + normal.ToString() + "]", LogLevel.DEBUG);

            // #6783 OSDɂēǂ߂邩߂Ȃ̂ŁA{I Info̕FύXĂB
            if (normal)
            {
                // Brushes.Black and Brushes.White are shared instances, so this reference check
                // skips setting the property again when it already holds that brush.
                if (UsrViewTitle.TimeDateForeColor != Brushes.Black)
                {
                    UsrViewTitle.TimeDateForeColor = Brushes.Black;
                }
            }
            else
            {
                if (UsrViewTitle.TimeDateForeColor != Brushes.White)
                {
                    UsrViewTitle.TimeDateForeColor = Brushes.White;
                }
            }
        }

        /// <summary>
        /// @0gGray 1gBlack 2gWhite
        /// </summary>
        /// <param name="nColor">@0gGray 1gBlack 2gWhite</param>
        public void BorderColorChange(int nColor)
        {
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " BorderColorChange nColor[" + nColor.ToString() + "]", LogLevel.DEBUG);
            // Values 0 to 2 both show the border and set its colour. Any other value changes
            // neither colour nor visibility, so a hidden border stays hidden.
            switch (nColor)
            {
                case 0:
                    this.viewBorder.Visibility = Visibility.Visible;
                    this.viewBorder.BorderBrush = Brushes.Gray;
                    break;
                case 1:
                    this.viewBorder.Visibility = Visibility.Visible;
                    this.viewBorder.BorderBrush = Brushes.Black;
                    break;
                case 2:
                    this.viewBorder.Visibility = Visibility.Visible;
                    this.viewBorder.BorderBrush = Brushes.White;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// f[^[T[o[臇Ԃ̋_𓾂
        ///        @      Get Time Zone
        ///      yւ̖߁∣ŋN邽߂ɑ؉ق։̖ߕK(݂Ƃꖳ)
        /// </summary>
        public void GetRecorderTime()
        {
            // Nothing happens without a UserPsapi child, even for ASR500 views, which are checked
            // only inside this test.
            if (windowsFormsHost1.Child != null)
            {
                // An ASR500 view with a host2 child gets a zero time zone and a fixed string in
                // the same line-separated shape as the device reply.
                if (windowsFormsHost2.Child != null && DeviceType == DeviceType_ASR500)
                {
                    TimeZonePSAPI = 0;
                    m_RecoderTime = "0,0\r\n\r\n\r\n";
                }
                else
                {

                    // Only the first comma field of the first line is used. For example, a reply
                    // starting "540,0" sets TimeZonePSAPI to 540.
                    m_RecoderTime = ((UserPsapi)windowsFormsHost1.Child).GetDevTimeZone;
                    string[] Date = System.Text.RegularExpressions.Regex.Split(m_RecoderTime, "\r\n");
                    string[] Text1 = Date[0].Split(',');
                    // If the field is not an integer, TryParse writes 0 to TimeZonePSAPI.
                    Int32.TryParse(Text1[0], out TimeZonePSAPI);
                    Date = null;
                    Text1 = null;

                }
            }
        }
        /// <summary>
        /// f[^[T[o̕׏𓾂
        ///       @    ùꍇǵ΂͎!Get Frame Time
        ///      yւ̖߁∣ŋN邽߂ɑ؉ق։̖ߕK(݂Ƃꖳ)
        /// </summary>
        private string GetFrameTimeLocal(out bool isSummerTime)
        {
            // isSummerTime is false unless the frame string contains "DST"; the method returns an
            // empty string when no frame time is available.
            isSummerTime = false;
            string Date = null;
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    // In multi-play, MonitorInfoUpdate refreshes ASR500MonitorInfo first. Its
                    // FrameTime is used only when its WindowHandle is this view's player handle;
                    // otherwise the view's own frame time is read.
                    if (getPlayIconState == (int)IconState.MultiPlay)
                    {//MultiLiveMonitor
                        MonitorInfoUpdate();
                        if (ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                        {
                            Date = ASR500MonitorInfo.FrameTime;
                        }
                        else
                        {
                            Date = this.userEvAPI.FrameTime;
                        }
                    }
                    else
                    {
                        Date = this.userEvAPI.FrameTime;
                    }
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    Date = ((UserPsapi)windowsFormsHost1.Child).GetFrameTime;
                }
            }

            if (!string.IsNullOrEmpty(Date))
            {
                // The string needs at least the 19 characters of "yyyy/MM/dd HH:mm:ss"; a shorter
                // non-empty string gives an empty result.
                if (Date.Length >= "yyyy/MM/dd HH:mm:ss".Length)
                {
                    DateTime retTime = new DateTime();
                    // Only the first 19 characters are parsed, and with the current culture. Text
                    // that does not parse throws, and this method does not catch it.
                    retTime = DateTime.Parse(Date.Substring(0, "yyyy/MM/dd HH:mm:ss".Length));
                    int iTimeOffsetMinutes = 0;

                    // Space-separated tokens are expected as date, time and then a signed offset.
                    // For example, "+09:00" becomes 540 minutes and "-05:30" becomes -330.
                    string[] DateTimeZone = Date.Split(' ');

                    if (DateTimeZone.Count() >= 3)
                    {
                        if (!string.IsNullOrEmpty(DateTimeZone[2]))
                        {
                            if (DateTimeZone[2].StartsWith("+"))
                            {
                                string strTimezonePlus = DateTimeZone[2].Replace("+", "");
                                DateTime dtTimeZonePlus;
                                // The offset is read as a time of day, so an unparseable offset
                                // leaves the shift at 0 minutes.
                                if (DateTime.TryParse(strTimezonePlus, out dtTimeZonePlus))
                                {
                                    iTimeOffsetMinutes = (dtTimeZonePlus.Hour * 60) + dtTimeZonePlus.Minute;
                                }
                            }
                            else if (DateTimeZone[2].StartsWith("-"))
                            {
                                string strTimezoneMinus = DateTimeZone[2].Replace("-", "");
                                DateTime dtTimeZoneMinus;
                                if (DateTime.TryParse(strTimezoneMinus, out dtTimeZoneMinus))
                                {
                                    iTimeOffsetMinutes = ((dtTimeZoneMinus.Hour * 60) + dtTimeZoneMinus.Minute) * (-1);
                                }
                            }
                        }
                    }
                    DateTimeZone = null;
                    // The frame time is moved back by its offset, and by one more hour when "DST"
                    // appears anywhere in the string. For example, 10:00 with +09:00 gives 01:00,
                    // or 00:00 with DST.
                    if (Date.Contains("DST"))
                    {
                        isSummerTime = true;
                        retTime -= TimeSpan.FromMinutes(iTimeOffsetMinutes);
                        retTime -= TimeSpan.FromHours(1);
                    }
                    else
                    {
                        retTime -= TimeSpan.FromMinutes(iTimeOffsetMinutes);
                    }

                    // DeviceType 0 returns the shifted time as it is. Other types call
                    // ToLocalTime, which treats this Unspecified-kind value as UTC; both results
                    // are formatted with the current culture.
                    if (DeviceType == 0)
                    {
                        return retTime.ToString();
                    }
                    else
                    {
                        return retTime.ToLocalTime().ToString();
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the frame time like GetFrameTimeLocal but keeps milliseconds and always converts
        /// to local time. isEnd is set, with DateTime.Now returned, when no usable frame string
        /// exists.
        /// </summary>
        public DateTime GetFrameTimeForSync(out bool isEnd)
        {
            isEnd = false;
            string Date = null;
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    if (getPlayIconState == (int)IconState.MultiPlay)
                    {//MultiLiveMonitor
                        MonitorInfoUpdate();
                        if (ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                        {
                            Date = ASR500MonitorInfo.FrameTime;
                        }
                        else
                        {
                            Date = this.userEvAPI.FrameTime;
                        }
                    }
                    else
                    {
                        Date = this.userEvAPI.FrameTime;
                    }
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    Date = ((UserPsapi)windowsFormsHost1.Child).GetFrameTime;
                }
            }

            if (!string.IsNullOrEmpty(Date))
            {
                // This format is 23 characters long and has a colon, not a dot, before the
                // milliseconds.
                if (Date.Length >= "yyyy/MM/dd HH:mm:ss:fff".Length)
                {
                    DateTime retTime = new DateTime();
                    // ParseExact with the invariant culture needs the first 23 characters to match
                    // the format exactly; a mismatch throws and is not caught here.
                    retTime = DateTime.ParseExact(Date.Substring(0, "yyyy/MM/dd HH:mm:ss:fff".Length), "yyyy/MM/dd HH:mm:ss:fff", CultureInfo.InvariantCulture);
                    int iTimeOffsetMinutes = 0;

                    string[] DateTimeZone = Date.Split(' ');

                    if (DateTimeZone.Count() >= 3)
                    {
                        if (!string.IsNullOrEmpty(DateTimeZone[2]))
                        {
                            if (DateTimeZone[2].StartsWith("+"))
                            {
                                string strTimezonePlus = DateTimeZone[2].Replace("+", "");
                                DateTime dtTimeZonePlus;
                                if (DateTime.TryParse(strTimezonePlus, out dtTimeZonePlus))
                                {
                                    iTimeOffsetMinutes = (dtTimeZonePlus.Hour * 60) + dtTimeZonePlus.Minute;
                                }
                            }
                            else if (DateTimeZone[2].StartsWith("-"))
                            {
                                string strTimezoneMinus = DateTimeZone[2].Replace("-", "");
                                DateTime dtTimeZoneMinus;
                                if (DateTime.TryParse(strTimezoneMinus, out dtTimeZoneMinus))
                                {
                                    iTimeOffsetMinutes = ((dtTimeZoneMinus.Hour * 60) + dtTimeZoneMinus.Minute) * (-1);
                                }
                            }
                        }
                    }
                    // Same offset and DST shift as GetFrameTimeLocal, but no summer-time flag is
                    // reported to the caller.
                    if (Date.Contains("DST"))
                    {
                        retTime -= TimeSpan.FromMinutes(iTimeOffsetMinutes);
                        retTime -= TimeSpan.FromHours(1);
                    }
                    else
                    {
                        retTime -= TimeSpan.FromMinutes(iTimeOffsetMinutes);
                    }
                    DateTimeZone = null;
                    return retTime.ToLocalTime();
                }
                else
                {
                    // The current time is returned with isEnd = true, so callers must check isEnd
                    // before using the value.
                    isEnd = true;
                    return DateTime.Now;
                }
            }
            else
            {
                isEnd = true;
                return DateTime.Now;
            }
        }
        /// <summary>
        /// pcĐڑĂꍇۂbZ[WăfCX^Cv݂Đڑ݂
        /// PScĐڑĂꍇ̂ݐڑ݂
        /// </summary>
        /// <returns>
        /// OK-uid
        /// NG-0
        /// </returns>
        public int OpenAny()
        {
            // ASR500 views open through Open() with no host checks here.
            if (DeviceType == DeviceType_ASR500)
            {
                lOutLog.OutputLog("[CALL][usrViewWpf]ASR500 OpenAny", LogLevel.DEBUG);
                return Open();
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    lOutLog.OutputLog("[CALL][usrViewWpf]OpenAny", LogLevel.DEBUG);
                    lOutLog.OutputLog("Uid:" + ((UserPsapi)windowsFormsHost1.Child).UID.ToString(), LogLevel.DEBUG);
                    // A connection is attempted only while the control's UID equals
                    // API_ERROR_Not_Open; any other UID is returned as it is.
                    if (((UserPsapi)windowsFormsHost1.Child).UID == (int)API_ERROR.API_ERROR_Not_Open)
                    {
                        int ret = -1;
                        string strHost = "";

                        if (false == libResolveHost.ResolveHostName(IPAddr, TIMER_RESOLVEHOST_VAL, ref strHost))
                        {
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " OpenAny ResolveHostName: Error ret[" + ret.ToString() + "]", LogLevel.DEBUG);
                            ((UserPsapi)windowsFormsHost1.Child).IPAddr = "0.0.0.0";
                            return (int)API_ERROR.API_ERROR_ParameterInvalid;
                        }
                        else
                        {
                            ((UserPsapi)windowsFormsHost1.Child).IPAddr = strHost;
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " OpenAny ResolveHostName: Set IPAddr = [" + strHost + "] (Host=" + IPAddr + ")", LogLevel.DEBUG);
                        }

                        // A non-zero HlsState stops the open after resolution, so the control's
                        // IPAddr has already been updated.
                        if (HlsState != 0)
                        {
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " OpenAny ERROR: Health Check State NG ret[" + ret.ToString() + "]", LogLevel.DEBUG);
                            return (int)API_ERROR.API_ERROR_ParameterInvalid;
                        }


                        //G[R[obN̐ݒvI
                        //G[I
                        ((UserPsapi)windowsFormsHost1.Child).OnErrorEnable = 0;
                        //小͂VXg=1(UserPsapi.Open(DEVTYPE_H264HTTP))ڑ݂VXg
                        ((UserPsapi)windowsFormsHost1.Child).DeviceType = 1;
                        ret = ((UserPsapi)windowsFormsHost1.Child).Open();
                        lOutLog.OutputLog("devtype:" + ((UserPsapi)windowsFormsHost1.Child).DeviceType.ToString() + "→" + ret.ToString(), LogLevel.DEBUG);

                        if (ret >= 0)
                        {
                            //G[R[obN̐ݒvI
                            ((UserPsapi)windowsFormsHost1.Child).OnErrorEnable = 1;
                            return ret;
                        }

                        //VXg=4(UserPsapi.Open(DEVTYPE_RTSP))ڑ݂VXg
                        ((UserPsapi)windowsFormsHost1.Child).DeviceType = 4;
                        ret = ((UserPsapi)windowsFormsHost1.Child).Open();
                        lOutLog.OutputLog("devtype:" + ((UserPsapi)windowsFormsHost1.Child).DeviceType.ToString() + "→" + ret.ToString(), LogLevel.DEBUG);
                        if (ret >= 0)
                        {
                            //G[R[obN̐ݒvI
                            ((UserPsapi)windowsFormsHost1.Child).OnErrorEnable = 1;
                            return ret;
                        }

                        //VXg=0(UserPsapi.Open(DEVTYPE_ASM200))ڑ݂VXg
                        ((UserPsapi)windowsFormsHost1.Child).DeviceType = 0;
                        //G[R[obN̐ݒvI
                        ((UserPsapi)windowsFormsHost1.Child).OnErrorEnable = 1;
                        // The last attempt runs with error reporting on, and its result is
                        // returned even when negative.
                        ret = ((UserPsapi)windowsFormsHost1.Child).Open();
                        lOutLog.OutputLog("devtype:" + ((UserPsapi)windowsFormsHost1.Child).DeviceType.ToString() + "→" + ret.ToString(), LogLevel.DEBUG);
                        return ret;
                    }
                    else
                    {
                        return ((UserPsapi)windowsFormsHost1.Child).UID;
                    }
                }
                else
                {
                    // With no UserPsapi child, the not-open code is returned.
                    return (int)API_ERROR.API_ERROR_Not_Open;
                }
            }
        }

        /// <summary>
        /// ̃NbN,CRg[számot̒`B
        /// ̃NbNӂVXg[捇т悤ɂĂB 201/10/06
        /// TouchPanelApps.exeoForwardVXg...[R}hnClickForwardUploadֈړ(uVbNړA?ȂI)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Forwards the click to MyDummyButtonClicked subscribers, with this view as sender;
            // nothing happens without subscribers.
            if (MyDummyButtonClicked != null)
                this.MyDummyButtonClicked(this, e);
        }
        /// <summary>
        /// ݒԁAXP̐ݒXgA[WEC̐ݒE[UID폜(clearCHnoget)
        /// 
        /// </summary>
        public void savePSAPISettingData()
        {
            // Copies the view's connection fields into ViewPSAPISet, reversing setPSAPI, so the
            // current settings can be kept.
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " savePSAPISettingData", LogLevel.DEBUG);
            this.ViewPSAPISet.IPAddress = this.IPAddr;
            this.ViewPSAPISet.DeviceType = this.DeviceType;
            this.ViewPSAPISet.PortNo = this.HttpPort;
            this.ViewPSAPISet.USRName = this.UserName;
            this.ViewPSAPISet.PassWD = this.Password;
            this.ViewPSAPISet.StreamFormat = this.StreamFormat;
            this.ViewPSAPISet.CHNo = this.DispCH;
            this.ViewPSAPISet.MODEL = this.Model;
            this.ViewPSAPISet.HlsState = this.HlsState;
            this.ViewPSAPISet.INetMode = this.INetMode;
        }



        /// <summary>
        /// VewN`/IP/RoVWo^I
        /// [vǉʂ̉ЂݒXgꍇɗp
        /// </summary>
        /// <param name="lPSAPISet"></param>
        public void setPSAPI(ClsPSAPISetting lPSAPISet)
        {
            // Nothing changes when no UserPsapi child is hosted or the settings object is null.
            if (windowsFormsHost1.Child != null)
            {
                if (lPSAPISet != null)
                {
                    this.IPAddr = lPSAPISet.IPAddress;
                    // -1 in DeviceType or StreamFormat keeps the view's current value, while every
                    // other field is always overwritten, even with null or empty values.
                    if(lPSAPISet.DeviceType != -1)
                    {
                        this.DeviceType = lPSAPISet.DeviceType;
                    }
                    this.HttpPort = lPSAPISet.PortNo;
                    this.UserName = lPSAPISet.USRName;
                    this.Password = lPSAPISet.PassWD;
                    if (lPSAPISet.StreamFormat != -1)
                    {
                        this.StreamFormat = lPSAPISet.StreamFormat;
                    }
                    this.DispCH = lPSAPISet.CHNo;
                    this.Model = lPSAPISet.MODEL;
                    this.INetMode = lPSAPISet.INetMode;
                    this.HlsState = lPSAPISet.HlsState;

                    // These refresh steps run only after all fields are assigned. opeSetImageInfo
                    // receives the new IPAddr and DispCH, and the zoom and crop states are cleared
                    // for the new source.
                    this.setMulticastAutoStartAndInetMode();
                    this.opeClearDragzoom();
                    this.opeSetImageInfo(IPAddr, DispCH);
                    this.SetDevMaxChannel();
                    this.FCropZoomClear();
                    QuadPTZSelectAreaVisible = false;
                }
            }
        }

        /// <summary>
        /// CP-œKpÊ[h
        /// </summary>
        /// <param name="strIPAddress">strIPAddress</param>
        /// <param name="Channel">Channel</param>
        public void opeSetPrivacyMask(string strIPAddress, int Channel)
        {
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " opeSetPrivacyMask strIPAddress[" + strIPAddress + "] chnnel[" + Channel.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
            // Null is returned when no entry matches this address and channel.
            ClsPrivacyMask privacyMask = getPrivacyMask(strIPAddress, Channel);

            // Masks already drawn are cleared before the list is replaced. MaskData is emptied
            // even when no new entry exists, so an unmatched channel ends with no masks.
            if (MaskData.Count > 0)
            {//ǉۂ͑O̖ŏ
                OpeClearPrivacyMask();
            }
            MaskData.Clear();
            if (null != privacyMask)
            {
                // mAspectRate holds the resolution the mask coordinates were defined in, and
                // opeViewMask scales from it.
                mAspectRate = privacyMask.AspectRate;
                // Masks are applied with DigitalZoom set to 10.
                if (this.DigitalZoom != 10)
                {
                    this.DigitalZoom = 10;
                }
                foreach (MaskingData lData in privacyMask.MaskingDataList)
                {
                    MaskData.Add(lData);
                    opeViewMask(lData);
                }
            }
        }
        private void opeViewMask(MaskingData lData)
        {
            // Without a UserPsapi child the mask is kept in MaskData but not drawn.
            if (windowsFormsHost1.Child == null)
            { return; }
            this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " opeViewMask", LogLevel.DEBUG);

            Position ActualResolution = new Position();
            // Fit mode 0 goes through getImageSize, which adds letterbox offsets. Other modes
            // stretch straight to the host size; for example, 1920x1080 on a 960x540 host maps a
            // corner at (400,200) to (200,100).
            if (((UserPsapi)windowsFormsHost1.Child).PictureFitMode == 0 /*PICTURE_FITֈ݊̈ߒlݒ*/)
            {//MaskingDataList lbgɏc[hrbgXɈлݒ摜TCYɏ㔲Ή
                this.getImageSize(mAspectRate, lData.MaskTop, lData.MaskBottom, lData.MaskID, lData.Color, this.windowsFormsHost1.ActualWidth, this.windowsFormsHost1.ActualHeight);
            }
            else
            {
                ActualResolution.PosX = (int)this.windowsFormsHost1.ActualWidth;
                ActualResolution.PosY = (int)this.windowsFormsHost1.ActualHeight;

                int MaskTopX = this.getMaskPosition(lData.MaskTop.PosX, mAspectRate.PosX, ActualResolution.PosX);
                int MaskTopY = this.getMaskPosition(lData.MaskTop.PosY, mAspectRate.PosY, ActualResolution.PosY);
                int MaskBottomX = this.getMaskPosition(lData.MaskBottom.PosX, mAspectRate.PosX, ActualResolution.PosX);
                int MaskBottomY = this.getMaskPosition(lData.MaskBottom.PosY, mAspectRate.PosY, ActualResolution.PosY);

                // MaskVisible is set for this mask ID only when the box is drawn successfully.
                int ret = this.BoxOperation(lData.MaskID, 3, lData.Color, 1, MaskTopX, MaskTopY, MaskBottomX, MaskBottomY);
                if (ret == ERROR_SUCCESS)
                {
                    MaskVisible[lData.MaskID] = true;
                }
            }
        }

        /// <summary>
        /// \ژ̃}XǉKpÊ[h
        /// ̃NbN͏}XN݂āȂ΁AN݂̏ꍇ,̉ʃTCYŏlɂĂB
        /// </summary>
        public void opeSetPrivacyMaskOnPlay()
        {
            this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " opeSetPrivacyMaskOnPlay", LogLevel.DEBUG);
            // Redraws every stored mask with the current host size, using the same scaling as
            // opeSetPrivacyMask.
            if (MaskData.Count > 0)
            {
                foreach (MaskingData lData in MaskData)
                {
                    opeViewMask(lData);
                }
            }
        }

        /// <summary>
        /// ʃTCY쐬
        /// </summary>
        /// <param name="OriginalResolution">моő𑜓x</param>
        /// <param name="MaskTop">制}XNPʁj</param>
        /// <param name="MaskBottom">E}XNPʁj</param>
        /// <param name="maskID">maskID</param>
        /// <param name="color">̐F</param>
        /// <param name="Width">̕</param>
        /// <param name="Height">̍</param>
        private void getImageSize(Position OriginalResolution, Position MaskTop, Position MaskBottom, int maskID, int color, double Width, double Height)
        {
            this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " getImageSize", LogLevel.DEBUG);
            Position ActualResolution = new Position();
            int value = 0;

            // A zero source width or height returns before the division below, so nothing is
            // drawn.
            if (OriginalResolution.PosX == 0)
            {
                return;
            }
            if (OriginalResolution.PosY == 0)
            {
                return;
            }

            double fWidth = Width;
            // The height the image would have when fitted to the full host width decides which
            // side gets bars. For example, 1920x1080 at width 800 gives 450.
            double fHeight = OriginalResolution.PosY * fWidth / OriginalResolution.PosX;

            int MaskTopX;
            int MaskTopY;
            int MaskBottomX;
            int MaskBottomY;
            // Exact floating-point equality holds only when the source and host aspect ratios
            // match; then both axes scale directly.
            if (fHeight == this.windowsFormsHost1.ActualHeight)
            {//iisJ
                ActualResolution.PosX = (int)Width;
                ActualResolution.PosY = (int)Height;

                MaskTopX = this.getMaskPosition(MaskTop.PosX, OriginalResolution.PosX, ActualResolution.PosX);
                MaskTopY = this.getMaskPosition(MaskTop.PosY, OriginalResolution.PosY, ActualResolution.PosY);
                MaskBottomX = this.getMaskPosition(MaskBottom.PosX, OriginalResolution.PosX, ActualResolution.PosX);
                MaskBottomY = this.getMaskPosition(MaskBottom.PosY, OriginalResolution.PosY, ActualResolution.PosY);
            }
            else if (fHeight < this.windowsFormsHost1.ActualHeight)
            {//cӂiwJ
                // The image is shorter than the host, so bars go above and below. For example,
                // 1920x1080 in 800x600 gives offset (600 - 450) / 2 = 75, and a mask y of 540 maps
                // to 540*450/1080 + 75 = 300.
                ActualResolution.PosX = (int)Width;
                ActualResolution.PosY = (int)fHeight;
                value = ((int)Height - ActualResolution.PosY) / 2;

                MaskTopX = this.getMaskPosition(MaskTop.PosX, OriginalResolution.PosX, ActualResolution.PosX);
                MaskTopY = this.getMaskPosition(MaskTop.PosY, OriginalResolution.PosY, ActualResolution.PosY) + value;
                // The Y values are clamped to zero, so the box cannot start above the host.
                if (MaskTopY < 0)
                    MaskTopY = 0;
                MaskBottomX = this.getMaskPosition(MaskBottom.PosX, OriginalResolution.PosX, ActualResolution.PosX);
                MaskBottomY = this.getMaskPosition(MaskBottom.PosY, OriginalResolution.PosY, ActualResolution.PosY) + value;
                if (MaskBottomY < 0)
                    MaskBottomY = 0;
            }
            else
            {//ۏiXJ
                // The image is narrower than the host, so bars go left and right. For example,
                // 1920x1080 in 1200x540 has scaled width 960 and offset (1200 - 960) / 2 = 120.
                ActualResolution.PosY = (int)Height;
                ActualResolution.PosX = (int)(OriginalResolution.PosX * (Height / OriginalResolution.PosY));
                value = ((int)Width - ActualResolution.PosX) / 2;

                MaskTopX = this.getMaskPosition(MaskTop.PosX, OriginalResolution.PosX, ActualResolution.PosX) + value;
                // The X values are clamped to zero, as the Y values are in the other letterbox
                // case.
                if (MaskTopX < 0)
                    MaskTopX = 0;
                MaskTopY = this.getMaskPosition(MaskTop.PosY, OriginalResolution.PosY, ActualResolution.PosY);
                MaskBottomX = this.getMaskPosition(MaskBottom.PosX, OriginalResolution.PosX, ActualResolution.PosX) + value;
                if (MaskBottomX < 0)
                    MaskBottomX = 0;
                MaskBottomY = this.getMaskPosition(MaskBottom.PosY, OriginalResolution.PosY, ActualResolution.PosY);
            }

            int ret = this.BoxOperation(maskID, 3, color, 1, MaskTopX, MaskTopY, MaskBottomX, MaskBottomY);
            if (ret == ERROR_SUCCESS)
            {
                MaskVisible[maskID] = true;
            }
        }


        /// <summary>
        /// IPA/`ԍɑΉ}XugetvȟBݒԂԂ
        /// </summary>
        /// <param name="IPA">IPAddress</param>
        /// <param name="ch">Channel</param>
        /// <returns></returns>
        private ClsPrivacyMask getPrivacyMask(string IPA, int ch)
        {
            this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " getPrivacyMask IPA[" + IPA + "] ch[" + ch.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
            ClsPrivacyMask retPM = null;

            // A null or empty address or a null list returns null. With duplicate entries the
            // first one matching both address (exact string equality) and channel wins.
            if (!string.IsNullOrEmpty(IPA))
            {
                if (PrivacyMaskInView != null)
                {
                    foreach (ClsPrivacyMask PM in PrivacyMaskInView)
                    {
                        if (IPA.Equals(PM.IPAddress) && ch == PM.Channel)
                        {
                            retPM = PM;
                            break;
                        }
                    }
                }
            }
            return retPM;
        }

        /// <summary>
        /// ʒu
        /// </summary>
        /// <param name="MaskPos">ʒu</param>
        /// <param name="MaskImageSize">摜̉ʃTCY</param>
        /// <param name="ActualSize">̉ʃTCY</param>
        /// <returns>
        /// OK-O0
        /// NG-O0ȊO
        /// </returns>
        private int getMaskPosition(int MaskPos, int MaskImageSize, int ActualSize)
        {
            int ret;
            // A zero source size returns the position unscaled instead of dividing by zero.
            if (MaskImageSize == 0)
            {
                ret = MaskPos;
            }
            else
            {
                // Integer math multiplies before dividing, and the result is truncated. For
                // example, 333 * 800 / 1920 = 138.
                ret = MaskPos * ActualSize / MaskImageSize;
            }
            this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(CultureInfo.InvariantCulture) + " getMaskPosition MaskPos[" + MaskPos.ToString(CultureInfo.InvariantCulture) + "] MaskImageSize[ " + MaskImageSize.ToString(CultureInfo.InvariantCulture) + "] ActualSize [" + ActualSize.ToString(CultureInfo.InvariantCulture) + "] result[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.DEBUG);
            return ret;
        }
        
        
    }//UserView
}
