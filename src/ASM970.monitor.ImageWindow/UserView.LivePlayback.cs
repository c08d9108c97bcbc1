/*
 * Routes live, playback, overlay and sync commands for one view to one of two hosted renderers.
 * When DeviceType equals DeviceType_ASR500, the userEvAPI player behind windowsFormsHost2 is used;
 * otherwise the UserPsapi control held as the child of windowsFormsHost1 is used. Most calls check
 * that the relevant host has a child, return -1 when it does not, and log the call and its result
 * at TRACE level. On the DeviceType_ASR500 path, several calls raise the view's _ev events instead
 * of calling the player when handlers are attached and getPlayIconState is 0. HlsState can block
 * live start, OnImageRefreshEnable is set before PSAPI playback, and playback tuning is reloaded
 * from the registry before each DeviceType_ASR500 Play and PlayControlByTime.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.ipropsapi;

using System.Threading;
using ASM970.Lib.WriteLog;
using ASM970.monitor.WriteLog;
using ASM970.monitor.InformationBar;

using ASM970.Lib.Common;
using System.Globalization;
using ASM970.Lib.EvApi;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.XML;
using ASM970.Lib.ResolveHost;
using ASM970.Lib.RemoteTransObject;
using System.Reflection.Emit;


namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// userViewWpf.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : UserControl, IDisposable
    {
        /// <summary>
        /// Returns null when the active host has no child. On the DeviceType_ASR500 path with
        /// getPlayIconState 0, MonitorInfoUpdate() runs first, and the frame time is taken from
        /// ASR500MonitorInfo only when that record's WindowHandle matches this view's player.
        /// </summary>
        public string GetFrameTime
        {
            get
            {
                string retTime = null;
                if (DeviceType == DeviceType_ASR500)
                {
                    if (windowsFormsHost2.Child != null)
                    {
                        //add 2021.06.08 Time stamp busy状態表示対応
                        if (getPlayIconState == 0) {
                            //add 2020.06.17 ALPR_ASR-500導入要件　ここから
                            //### ASR-500 FTP
                            MonitorInfoUpdate();
                            // This comparison reads ASR500MonitorInfo right after
                            // MonitorInfoUpdate(). A record that belongs to another window handle
                            // is ignored, and this view's own player supplies the time.
                            if (ASR500MonitorInfo.WindowHandle == userEvAPI.Handle)
                            {
                                retTime = ASR500MonitorInfo.FrameTime;
                            }
                            else
                            {
                                retTime = userEvAPI.FrameTime;
                            }
                            //add 2020.06.17 ALPR_ASR-500導入要件　ここまで
                        }
                        else {
                            // When getPlayIconState is nonzero, the shared record is not consulted
                            // and the player's FrameTime is returned directly.
                            retTime = userEvAPI.FrameTime;
                        }

                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetFrameTime ret:[" + retTime + "]", LogLevel.TRACE);
                    }
                }
                else
                {
                    if (windowsFormsHost1.Child != null)
                    {
                        // For every other device type, the value comes straight from the UserPsapi
                        // child's own GetFrameTime.
                        retTime = ((UserPsapi)windowsFormsHost1.Child).GetFrameTime;
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetFrameTime ret:[" + retTime + "]", LogLevel.TRACE);
                    }
                }
                return retTime;
            }
        }

        /// <summary>
        /// Returns -1 when the host for the device type has no child, and -99 when the health state
        /// is not 0 or the host name cannot be resolved. On DeviceType_ASR500 it returns 0 when an
        /// _evPlayLive handler takes over; otherwise it returns the player's StartLive or PlayLive
        /// result.
        /// </summary>
        public int PlayLive(int channel, int mode)
        {
            int iRet = -1;
            uint camid = 0;
            string regCameraID = "";

            // add start 2021.09.29 Unicast/Multiでは、IPAddressでのPlayLiveをケアする
            string hostName = "";

            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayLive DeviceType:[" + DeviceType + "]", LogLevel.TRACE);
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    // The hosts are switched before the health check, so the view shows the
                    // DeviceType_ASR500 host even when the call then returns -99.
                    ASR500Visible(true);

                    //add 2022.03.25 CR-210005 Health Check 
                    if (HlsState != 0)
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayLive ERROR: Health Check State NG ret[" + iRet + "]",LogLevel.TRACE);
                        // Any nonzero HlsState stops the start. The logged ret still shows -1
                        // because iRet has not been assigned yet.
                        return -99;
                    }

                    // With a subscriber on _evPlayLive, starting is left to that handler. The
                    // camera index is not computed and StartLive is not called here.
                    if (_evPlayLive != null)
                    {
                        _evPlayLive(this, new EventArgs());
                        iRet = 0;
                    }
                    else
                    {
                        // The default index is channel minus one, so channel 1 maps to index 0.
                        // When the XML lookup returns a non-empty camera ID, CameraID2Index
                        // converts it instead; Convert.ToUInt32 throws if that ID is not a number.
                        camid = (uint)(channel - 1);
                        regCameraID = XMLServerInfo.getASR500CameraID((Int16)channel, userEvAPI.IPAddr, nowASR500CamID);
                        if (!string.IsNullOrEmpty(regCameraID))
                        {
                            camid = userEvAPI.CameraID2Index(Convert.ToUInt32(regCameraID));
                            lOutLog.OutputLog("### CameraID2Index ASC970 ch: " + channel + "-> UserEvAPI Index: " + camid, LogLevel.INFO);

                        }
                        iRet = userEvAPI.StartLive(camid);
                    }
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " ASR500 PlayLive channel:[" + channel + "] mode:[" + mode + "] ret[" + iRet + "]", LogLevel.TRACE);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    // Shows the PSAPI host and hides the other one. ASR500Visible(false) reaches
                    // PSAPIVisible(true), so the PSAPI image is not cleared here.
                    ASR500Visible(false);


                    // Only a child whose UID is -1 re-resolves IPAddr before playing. In that case
                    // the health state is checked after resolution, so a child with any other UID
                    // skips both the resolution and the HlsState check.
                    if (((UserPsapi)windowsFormsHost1.Child).UID == -1)
                    {
                        //add start 2021.09.29 Unicast/Multiでは、IPAddressでのPlayLiveをケアする
                        hostName = "";
                        //IPアドレスの再状取得
                        if (!libResolveHost.ResolveHostName(IPAddr, TIMER_RESOLVEHOST_VAL, ref hostName))
                        {
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayLive ResolveHostName Error ret[" + iRet + "]", LogLevel.TRACE);
                            ((UserPsapi)windowsFormsHost1.Child).IPAddr = "0.0.0.0";
                            return -99;
                        }
                        ((UserPsapi)windowsFormsHost1.Child).IPAddr = hostName;
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayLive ResolveHostName: Set IPAddr = [" + hostName + "] (Host=" + this.IPAddr + ")", LogLevel.TRACE);


                        //add 2022.03.25 CR-210005 Health Check 
                        if (HlsState != 0)
                        {
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayLive ERROR: Health Check State NG ret[" + iRet + "]", LogLevel.TRACE);
                            return -99;
                        }
                    }

                    // OnImageRefreshEnable is raised to 1 before the child starts, and the same
                    // happens in Play.
                    OnImageRefreshEnable = 1;
                    iRet = ((UserPsapi)windowsFormsHost1.Child).PlayLive(channel, mode);
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayLive channel:[" + channel + "] mode:[" + mode + "] ret[" + iRet + "]", LogLevel.TRACE);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Reflects the last visibility set by ASR500Visible, which always shows one host and hides
        /// the other.
        /// </summary>
        public bool IsASR500Visible()
        {
            return windowsFormsHost2.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Off the UI thread, the call re-invokes itself synchronously through the host's
        /// Dispatcher and returns, so the visibility change always runs on the dispatcher thread.
        /// Hidden, rather than Collapsed, keeps the host's layout space.
        /// </summary>
        private void ASR500Visible(bool bASR500)
        {
            if (!windowsFormsHost2.Dispatcher.CheckAccess())
            {
                Action<bool> action = ASR500Visible;
                windowsFormsHost2.Dispatcher.Invoke(action, bASR500);
                return;
            }
            windowsFormsHost2.Visibility = bASR500 ? Visibility.Visible : Visibility.Hidden;
            // Showing one host always hides the other, so the two hosts are never left visible
            // together by this method.
            PSAPIVisible(!bASR500);
        }

        private void PSAPIVisible(bool bPSAPI)
        {
            if (!windowsFormsHost1.Dispatcher.CheckAccess())
            {
                Action<bool> action = PSAPIVisible;
                windowsFormsHost1.Dispatcher.Invoke(action, bPSAPI);
                return;
            }
            // Hiding the PSAPI host clears its image first, so an old frame is not seen when the
            // host is shown again.
            if (!bPSAPI)
            {
                ((UserPsapi)windowsFormsHost1.Child).ClearImage();
                lOutLog.OutputLog("###viewNum:" + viewNum + ", PS-API visibility is false ->ClearImage", LogLevel.TRACE);
            }

            windowsFormsHost1.Visibility = bPSAPI ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Loads every playback search, cache and threshold setting for userEvAPI from the same
        /// registry subkey. If any read throws, the catch writes fixed values to all of them,
        /// including any already read. Some fixed values differ from the numbers passed in the try
        /// block: PlayStartFrameThresh uses 300 against 90, and RevPlayCacheInterval uses 5*60
        /// (300) against 60.
        /// </summary>
        private void ReadRegDataSetPlayInterval()
        {
            try
            {
                // A new accessor is created on each call, and the method runs before each
                // DeviceType_ASR500 Play and PlayControlByTime, so registry edits take effect on
                // the next such call.
                var regHandle = new ClsRegAccess();

                userEvAPI.PlaySearchInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "PlaySearchInterval", 60 * 60, 1, int.MaxValue);
                userEvAPI.PlayCacheInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "PlayCacheInterval", 2 * 60 * 60, 1, int.MaxValue);
                userEvAPI.PlayStartFrameThresh = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "PlayStartFrameThresh", 90, 1, int.MaxValue);

                userEvAPI.RevPlaySearchInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "RevPlaySearchInterval", 60 * 60, 1, int.MaxValue);
                userEvAPI.RevPlayCacheInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "RevPlayCacheInterval", 60, 1, int.MaxValue);

                userEvAPI.HispeedPlaySearchInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "HispeedPlaySearchInterval", 60 * 60, 1, int.MaxValue);
                userEvAPI.HispeedPlayCacheInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "HispeedPlayCacheInterval", 2 * 60 * 60, 1, int.MaxValue);
                userEvAPI.HispeedPlayStartFrameThresh = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "HispeedPlayStartFrameThresh", 90, 1, int.MaxValue);

                userEvAPI.HispeedRevPlaySearchInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "HispeedRevPlaySearchInterval", 60 * 60, 1, int.MaxValue);
                userEvAPI.HispeedRevPlayCacheInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "HispeedRevPlayCacheInterval", 60, 1, int.MaxValue);

                /* Hi-speed play frame */
                userEvAPI.FramePlaySearchInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "FramePlaySearchInterval", 60 * 60, 1, int.MaxValue);
                userEvAPI.FramePlayCacheInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "FramePlayCacheInterval", 2 * 60 * 60, 1, int.MaxValue);

                /* Hi-speed reverse play frame*/
                userEvAPI.FrameRevPlaySearchInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "FrameRevPlaySearchInterval", 60 * 60, 1, int.MaxValue);
                userEvAPI.FrameRevPlayCacheInterval = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "FrameRevPlayCacheInterval", 60, 1, int.MaxValue);

                // This is the only setting read with 0 rather than 1 as its third number. It is
                // also the only one the catch block leaves untouched, so on failure it keeps its
                // previous value.
                userEvAPI.SetFrameFullrateTimerIntervalReversePlay = regHandle.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor\Play",
                        "SetFrameFullrateTimerIntervalReversePlay", 60, 0, int.MaxValue);

            }
            catch (Exception)
            {
                // 60 * 60 is 3600 and 2 * 60 * 60 is 7200, matching the numbers passed in the try
                // block for these names.
                userEvAPI.PlaySearchInterval = 60 * 60;
                userEvAPI.PlayCacheInterval = 2 * 60 * 60;
                userEvAPI.PlayStartFrameThresh = 300;

                userEvAPI.RevPlaySearchInterval = 60 * 60;
                userEvAPI.RevPlayCacheInterval = 5 * 60;
                userEvAPI.HispeedPlaySearchInterval = 60 * 60;
                userEvAPI.HispeedPlayCacheInterval = 2 * 60 * 60;
                userEvAPI.HispeedPlayStartFrameThresh = 300;

                userEvAPI.HispeedRevPlaySearchInterval = 60 * 60;
                userEvAPI.HispeedRevPlayCacheInterval = 5 * 60;

                /* Hi-speed play frame */
                userEvAPI.FramePlaySearchInterval = 60 * 60;
                userEvAPI.FramePlayCacheInterval = 2 * 60 * 60;
                /* Hi-speed reverse play frame*/
                userEvAPI.FrameRevPlaySearchInterval = 60 * 60;
                userEvAPI.FrameRevPlayCacheInterval = 60;
            }
        }

        /// <summary>
        /// Returns -1 when the active host has no child; otherwise it returns the result of the
        /// player's or the child's Play. Only the PSAPI path rewrites timedate, and mode is used
        /// only in the log on the DeviceType_ASR500 path.
        /// </summary>
        public int Play(int channel, string timedate, int mode)
        {
            int iRet = -1;
            uint camid = 0;
            string regCameraID = "";

            DateTime startTime;
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    // The tuning intervals are refreshed from the registry before each
                    // DeviceType_ASR500 play request.
                    ReadRegDataSetPlayInterval();

                    // Uses the same channel-to-index mapping as PlayLive: channel minus one,
                    // unless the XML lookup supplies a camera ID.
                    camid = (uint)(channel - 1);
                    regCameraID = XMLServerInfo.getASR500CameraID((Int16)channel, userEvAPI.IPAddr, nowASR500CamID);
                    if (!string.IsNullOrEmpty(regCameraID))
                    {
                        camid = userEvAPI.CameraID2Index(Convert.ToUInt32(regCameraID));
                        lOutLog.OutputLog("### CameraID2Index ASC970 ch: " + channel + "-> UserEvAPI Index: " + camid, LogLevel.INFO);

                    }
                    iRet = userEvAPI.Play(camid, timedate);
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " ASR500 Play channel:[" + channel + "] timedate:[" + timedate + "] mode:[" + mode + "] ret[" + iRet + "]", LogLevel.TRACE);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    // 12.0からPSAPIにタイムゾーン対応が入った関係で、現在時刻のPLAYなどで数時間未来の映像が映ることを防ぐ対応
                    string localTimedate = timedate;
                    // Only DeviceType 0 with a non-empty string is converted. Every 'U' becomes a
                    // space, and the string is parsed with the invariant culture into a DateTime
                    // of unspecified kind, which ToLocalTime treats as UTC. With a local offset of
                    // +9 hours, "…U10:00:00" becomes "… 19:00:00", and the date moves forward when
                    // midnight is crossed.
                    if (DeviceType == 0 && !string.IsNullOrEmpty(localTimedate))
                    {
                        try
                        {
                            if (localTimedate.Contains('U'))
                            {
                                localTimedate = localTimedate.Replace('U', ' ');
                                startTime = DateTime.Parse(localTimedate, CultureInfo.InvariantCulture);
                                var local  = startTime.ToLocalTime();
                                localTimedate = local.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception)
                        {
                            // If parsing fails, the original string, including its 'U', is passed
                            // on unchanged.
                            localTimedate = timedate;
                        }
                    }


                    OnImageRefreshEnable = 1;
                    iRet = ((UserPsapi)windowsFormsHost1.Child).Play(channel, localTimedate, mode);
                    // The log records the caller's timedate, not the converted localTimedate sent
                    // to the child.
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " Play channel:[" + channel + "] timedate:[" + timedate + "] mode:[" + mode + "] ret[" + iRet + "]", LogLevel.TRACE);
                }
            }
            return iRet;
        }

        /// <summary>
        /// On DeviceType_ASR500 with getPlayIconState 0 and an _evPlayControl subscriber, the
        /// command and speed go to that handler, and the method returns 0 without calling the
        /// player. mode is forwarded only to the PSAPI child.
        /// </summary>
        public int PlayControl(int CommandB, int speed, int mode)
        {
            int iRet = -1;
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    //add 2021.06.08 Time stamp busy状態表示対応
                    if (getPlayIconState == 0 && _evPlayControl != null)
                    {
                        _evPlayControl(this, new PlayControlArgs(CommandB, speed));
                        iRet = 0;
                    }
                    else {
                        iRet = userEvAPI.PlayControl(CommandB, speed);
                    }
                   
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " ASR500 PlayControl CommandB:[" + CommandB + "] speed:[" + speed + "] mode:[" + mode + "] ret:[" + iRet + "]", LogLevel.TRACE);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    iRet = ((UserPsapi)windowsFormsHost1.Child).PlayControl(CommandB, speed, mode);
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayControl CommandB:[" + CommandB + "] speed:[" + speed + "] mode:[" + mode + "] ret:[" + iRet + "]", LogLevel.TRACE);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Converts a "date time" string written with the current culture's separators into
        /// invariant separators, joined by 'U', for both renderers. timeDate must contain a space,
        /// or arr[1] throws IndexOutOfRangeException; anything after a second space is dropped.
        /// </summary>
        public int PlayControlByTime(string timeDate, int mode)
        {
            int iRet = -1;
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    int tmpisDst = 0;
                    string[] arr = timeDate.Split(' ');
                    DateTimeFormatInfo dtfUSA = DateTimeFormatInfo.CurrentInfo;
                    // The invariant date separator is "/" and the time separator is ":". A
                    // replacement happens only when the current culture uses different ones.
                    if (dtfUSA.DateSeparator !=
                        DateTimeFormatInfo.InvariantInfo.DateSeparator)
                    {
                        arr[0] = arr[0].Replace(dtfUSA.DateSeparator,
                            DateTimeFormatInfo.InvariantInfo.DateSeparator);
                    }
                    if (dtfUSA.TimeSeparator !=
                        DateTimeFormatInfo.InvariantInfo.TimeSeparator)
                    {
                        arr[1] = arr[1].Replace(dtfUSA.TimeSeparator,
                            DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                    }
                    // For a culture that uses "-" and ".", "A-B-C D.E.F" becomes "A/B/CUD:E:F".
                    timeDate = arr[0] + "U" + arr[1];

                    // The registry tuning is reloaded after the string is converted and before the
                    // seek is sent to the player.
                    ReadRegDataSetPlayInterval();
                    iRet = userEvAPI.PlayControlByTime(timeDate);
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayControlByTime timeDate:[" + timeDate + "] isDst:[" + tmpisDst + "] mode:[" + mode + "] ret:[" + iRet + "]", LogLevel.TRACE);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    // The isDst value is fixed at 0. It is passed to the PSAPI child but only
                    // logged on the DeviceType_ASR500 path.
                    int tmpisDst = 0;
                    string[] arr = timeDate.Split(' ');
                    DateTimeFormatInfo dtfUSA = DateTimeFormatInfo.CurrentInfo;
                    if (dtfUSA.DateSeparator !=
                        DateTimeFormatInfo.InvariantInfo.DateSeparator)
                    {
                        arr[0] = arr[0].Replace(dtfUSA.DateSeparator,
                            DateTimeFormatInfo.InvariantInfo.DateSeparator);
                    }
                    if (dtfUSA.TimeSeparator !=
                        DateTimeFormatInfo.InvariantInfo.TimeSeparator)
                    {
                        arr[1] = arr[1].Replace(dtfUSA.TimeSeparator,
                            DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                    }
                    timeDate = arr[0] + "U" + arr[1];

                    iRet = ((UserPsapi)windowsFormsHost1.Child).PlayControlByTime(timeDate, tmpisDst, mode);
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " PlayControlByTime timeDate:[" + timeDate + "] isDst:[" + tmpisDst + "] mode:[" + mode + "] ret:[" + iRet + "]", LogLevel.TRACE);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Returns -1 when the host has no child. On DeviceType_ASR500 it uses the same
        /// WindowHandle match as GetFrameTime, but without the getPlayIconState check: a match
        /// returns ASR500PlayStatus, and otherwise the player's PSAPIPlayStatus is returned.
        /// </summary>
        public int GetPlayStatus
        {
            get
            {
                int iRet = -1;
                if (DeviceType == DeviceType_ASR500)
                {
                    if (windowsFormsHost2.Child != null)
                    {
                        //ASR-500 FTP対応要件対応
                        MonitorInfoUpdate();
                        if (ASR500MonitorInfo.WindowHandle == userEvAPI.Handle)
                        {
                            iRet = ASR500PlayStatus;
                        }
                        else
                        {
                            iRet = userEvAPI.PSAPIPlayStatus;
                        }
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetPlayStatus ret[" + iRet + "]", LogLevel.TRACE);
                    }
                }
                else
                {
                    iRet = -1;
                    if (windowsFormsHost1.Child != null)
                    {
                        iRet = ((UserPsapi)windowsFormsHost1.Child).GetPlayStatus;
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetPlayStatus ret[" + iRet + "]", LogLevel.TRACE);

                    }
                }
                return iRet;
            }

        }

        /// <summary>
        /// Returns -1 when the active host has no child, or the current speed from the player or
        /// the child.
        /// </summary>
        public int GetPlaySpeed
        {
            get
            {
                int iRet = -1;
                if (DeviceType == DeviceType_ASR500)
                {
                    if (windowsFormsHost2.Child != null)
                    {
                        iRet = userEvAPI.Speed;
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " ASR500 Speed ret[" + iRet + "]", LogLevel.TRACE);
                    }
                }
                else
                {
                    if (windowsFormsHost1.Child != null)
                    {
                        iRet = ((UserPsapi)windowsFormsHost1.Child).GetPlaySpeed;
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetPlaySpeed ret[" + iRet + "]", LogLevel.TRACE);
                    }
                }
                return iRet;
            }
        }

        /// <summary>
        /// On DeviceType_ASR500 with getPlayIconState 0 and an _evClearImage subscriber, the flag
        /// is reset to false and _evCheckMonitorInfoRegisterd is raised so that a handler can set
        /// it to true. Only then is clearing left to _evClearImage; in all other cases the player
        /// clears its own image.
        /// </summary>
        public void ClearImage()
        {
            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    //add 2021.06.08 Time stamp busy状態表示対応

                    if (getPlayIconState == 0 && _evClearImage != null)
                    {
                        // Resetting the flag before asking ensures that a true value left over
                        // from an earlier call is not reused when no handler sets it this time.
                        ASR500MulitLiveMonitorInfoRegisterd = false;
                        if (_evCheckMonitorInfoRegisterd != null)
                        {
                            _evCheckMonitorInfoRegisterd(this, new EventArgs());
                        }
                        if (ASR500MulitLiveMonitorInfoRegisterd)
                        {
                            _evClearImage(this, new EventArgs());
                        }
                        else {
                            userEvAPI.ClearImage();
                        }
                    }
                    else {
                        userEvAPI.ClearImage();
                    }


                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " ASR500 ClearImage", LogLevel.TRACE);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    ((UserPsapi)windowsFormsHost1.Child).ClearImage();
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " ClearImage", LogLevel.TRACE);
                }
            }
        }

        /// <summary>
        /// Always uses the PSAPI child, whatever the DeviceType, and returns -1 when that host has
        /// no child.
        /// </summary>
        public int TitleOperation(int id, int command, string text, int xPosition, int yPosition, int align, string font, int fontSize, int foreColor, int borderColor, int style)
        {
            int iRet = -1;
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).TitleOperation(id, command, text, xPosition, yPosition, align, font, fontSize, foreColor, borderColor, style);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " TitleOperation id:[" + id + "] command:[" + command + "] text: [" + text + "] xPosition: [" + xPosition + "] yPosition: [" + yPosition + "] align: [" + align + "] font:[" + font + "] fontSize:[" + fontSize + "] foreColor:[" + foreColor + "] boderColor:[" + borderColor + "] style:[" + style + "] ret:[" + iRet + "]", LogLevel.TRACE);
            }
            return iRet;
        }

        /// <summary>
        /// Always reads from the PSAPI child and returns null when that host has no child.
        /// </summary>
        public string GetTitle(int id)
        {
            string strText = null;
            if (windowsFormsHost1.Child != null)
            {
                strText = ((UserPsapi)windowsFormsHost1.Child).GetTitle(id);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetTitle id:[" + id + "] ret:[" + strText + "]", LogLevel.TRACE);
            }
            return strText;
        }

        /// <summary>
        /// On DeviceType_ASR500 it reports 0 without drawing anything. Otherwise the box is drawn
        /// by the PSAPI child, and the result is -1 when that host has no child.
        /// </summary>
        public int BoxOperation(int id, int command, int color, int size, int xTopLeft, int yTopLeft, int xBottomRight, int yBottomRight)
        {
            //CR-230001 ASR V2 Phase 2「Security Guard(ALPR カメラのみ表示)」について、クライアント版はASR-500のみ対応とする
            if (DeviceType == DeviceType_ASR500)
            {
                return 0;
            }//CR-230001 ASR V2 Phase 2
            int iRet = -1;
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).BoxOperation(id, command, color, size, xTopLeft, yTopLeft, xBottomRight, yBottomRight);
                // Every number is formatted with the invariant culture, so this log line does not
                // change with the user's locale.
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " BoxOperation id:[" + id.ToString(CultureInfo.InvariantCulture) + "] command:[" + command.ToString(CultureInfo.InvariantCulture) + "] color: [" + color.ToString(CultureInfo.InvariantCulture) + "] size: [" + size.ToString(CultureInfo.InvariantCulture) + "] xTopLeft: [" + xTopLeft.ToString(CultureInfo.InvariantCulture) + "] yTopLeft: [" + yTopLeft.ToString(CultureInfo.InvariantCulture) + "] xBottomRight:[" + xBottomRight.ToString(CultureInfo.InvariantCulture) + "] yBottomRight:[" + yBottomRight.ToString(CultureInfo.InvariantCulture) + "] ret:[" + iRet.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.TRACE);
            }
            return iRet;
        }
        /// <summary>
        /// Always goes to the PSAPI child, whatever the DeviceType, and returns -1 when that host
        /// has no child.
        /// </summary>
        public int DigitalZoomMove(int x, int y)
        {
            int iRet = -1;
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).DigitalZoomMove(x, y);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " DigitalZoomMove ret[" + iRet + "]", LogLevel.TRACE);
            }
            return iRet;
        }

        /// <summary>
        /// Like BoxOperation, it returns 0 on DeviceType_ASR500 without calling anything.
        /// </summary>
        public int SetIntelligentView(int type, int command)
        {
            //CR-230001 ASR V2 Phase 2「Security Guard(ALPR カメラのみ表示)」について、クライアント版はASR-500のみ対応とする
            if (DeviceType == DeviceType_ASR500)
            {
                return 0;
            }//CR-230001 ASR V2 Phase 2
            int iRet = -1;
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).SetIntelligentView(type, command);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " SetIntelligentView ret:[" + iRet + "]", LogLevel.TRACE);
            }
            return iRet;
        }

        /// <summary>
        /// On DeviceType_ASR500, the player's result is returned directly, with no host-child check
        /// and no log entry.
        /// </summary>
        public int MultiSyncPause()
        {
            int iRet = -1;
            if (DeviceType == DeviceType_ASR500)
            {
                return userEvAPI.MultiSyncPause();
            }
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).MultiSyncPause();
                lOutLog.OutputLog("[CALL][usrViewWpf]MultiSyncPause viewNum:" + viewNum + " Ret[" + iRet + "]", LogLevel.INFO);
            }
            return iRet;
        }

        /// <summary>
        /// syncTime and isDst are passed on unchanged, without the separator conversion that
        /// PlayControlByTime applies.
        /// </summary>
        public int MultiSyncTime(string syncTime, int isDst)
        {
            int iRet = -1;
            if (DeviceType == DeviceType_ASR500)
            {
                return userEvAPI.MultiSyncTime(syncTime, isDst);
            }
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).MultiSyncTime(syncTime, isDst);
                lOutLog.OutputLog("[CALL][usrViewWpf]MultiSyncTime viewNum:" + viewNum + " syncTime[" + syncTime + "] isDst[" + isDst + "] Ret[" + iRet + "]", LogLevel.INFO);
            }
            return iRet;
        }

        /// <summary>
        /// On DeviceType_ASR500 it returns 0 without sending anything. Otherwise the result comes
        /// from the PSAPI child, or -1 when that host has no child.
        /// </summary>
        public int AudioSend(int command)
        {
            //CR-210002 Two-way Audio機能
            if (DeviceType == DeviceType_ASR500)
            {
                return 0;
            }//CR-210002 Two-way Audio機能
            int iRet = -1;
            if (windowsFormsHost1.Child != null)
            {
                iRet = ((UserPsapi)windowsFormsHost1.Child).AudioSend(command);
                lOutLog.OutputLog("[CALL][usrViewWpf]AudioSend viewNum:" + viewNum + " command:[" + command + "] ret:[" + iRet + "]", LogLevel.INFO);
            }
            return iRet;
        }

        /// <summary>
        /// On DeviceType_ASR500 it uses the same registration handshake as ClearImage. When a
        /// handler registers, _evGetPicturePosition is raised and 0 is returned in place of a
        /// position; otherwise the player's position is returned, with no host-child check and no
        /// log entry.
        /// </summary>
        public int GetPicturePosition
        {
            get
            {
                int iRet = -1;
                if (DeviceType == DeviceType_ASR500)
                {
                    if (getPlayIconState == 0 && _evGetPicturePosition != null)
                    {
                        ASR500MulitLiveMonitorInfoRegisterd = false;
                        if (_evCheckMonitorInfoRegisterd != null)
                        {
                            _evCheckMonitorInfoRegisterd(this, new EventArgs());
                        }
                        if (ASR500MulitLiveMonitorInfoRegisterd)
                        {
                            _evGetPicturePosition(this, new EventArgs());
                            return 0;
                        }
                        return userEvAPI.GetPicturePosition();
                    }
                    return userEvAPI.GetPicturePosition();
                }

                if (windowsFormsHost1.Child != null)
                {
                    iRet = ((UserPsapi)windowsFormsHost1.Child).GetPicturePosition;
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " GetPicturePosition ret:[" + iRet + "]", LogLevel.TRACE);
                }
                return iRet;
            }
        }

        //add start 2021.09.29 マルチキャスト対応
        public int SetMultiAutoStModeAndInetModeCAM()
        {
            int iRet = 0;
            bool set = false;

            //add 2022.03.25 CR-210005 Health Check 
            if (HlsState != 0)
            {
                return 0;
            }

            if (DeviceType == DeviceType_ASR500)
            {
                return 0;
            }

            if ((viewNum != 0) && (StreamFormat != 0) && (m_MultiCastAutoStart.MultiCastAS != 0) && !string.IsNullOrEmpty(Model))
            {
                if (m_MultiCastAutoStart.IPROSUPPORT.ContainsKey(Model))
                {
                    int multiCastRec = m_MultiCastAutoStart.IPROSUPPORT[Model];

                    // Bit StreamNumber-1 of the model's mask selects the stream. For StreamNumber
                    // 3, Math.Pow(2, 2) is 4, so a mask of 5 (binary 101) matches and a mask of 3
                    // does not. A StreamNumber of 0 gives 0.5, which the cast turns into 0, so it
                    // never matches.
                    if ((multiCastRec & (int)Math.Pow(2, StreamNumber - 1)) != 0)
                    {
                        if (windowsFormsHost1.Child != null)
                        {
                            iRet = ((UserPsapi)windowsFormsHost1.Child).setMultiAutoStMode(1, 1, StreamFormat, StreamNumber);
                            set = true;
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " setMultiAutoStMode channel:[1]" + 
                                " command:[1] streamType:[" + StreamFormat + "] streamNumber:[" + StreamNumber + "] ret:[" + iRet + "]", LogLevel.TRACE);
                        }
                    }
                }
            }

            // Internet mode is set only when multicast was not set, InternetMode is 1, and Model
            // is not in inetModeSupportRec.
            int checkInetModeRecVal = checkInetModeRec();

            if (!set && (InternetMode == 1) && (checkInetModeRecVal != 1))
            {
                var retVal = ((UserPsapi)windowsFormsHost1.Child).setInternetModeCam(1, 1, StreamFormat, StreamNumber);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " setInternetModeCam channel:[1]" +
                               " command:[1] streamType:[" + StreamFormat + "] streamNumber:[" + StreamNumber + "] ret:[" + retVal + "]", LogLevel.TRACE);
            }

            return iRet;
        }




        /// <summary>
        /// Returns 1 when Model is in inetModeSupportRec, and -1 when the collection is null or
        /// does not contain it.
        /// </summary>
        private int checkInetModeRec()
        {
            if (inetModeSupportRec == null)
            {
                return -1;
            }
            if (inetModeSupportRec.Contains(Model))
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Returns 1 when Model is in uniMultiExceptModel, and -1 when the collection is null or
        /// does not contain it.
        /// </summary>
        private int checkUniMultiMode()
        {
            if (uniMultiExceptModel == null)
            {
                return -1;
            }
            if (uniMultiExceptModel.Contains(Model))
            {
                return 1;
            }
            return -1;
        }
        //add end 2021.09.29 マルチキャスト対応
    }
}
