/*
 * Handles the fisheye and crop side of the camera view control. It resolves per-camera image
 * settings from a parent-supplied list and forwards crop size, position, style and zoom requests
 * to the hosted UserPsapi child. It also draws a selection frame over one quadrant of the picture.
 * Most crop methods first compare DeviceType with DeviceType_ASR500 and return 0 without touching
 * the child, and most skip work when windowsFormsHost1.Child is null. The size, position and zoom
 * setters read the child's current values first and only send a change when something differs. The
 * quadrant frame is redrawn on every QuadPTZSelectAreaVisible assignment, and a DispatcherTimer
 * retries that redraw while BoxOperation keeps reporting the -1003 code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Threading;
using ASM970.Lib.WriteLog;
using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.EvApi;
using ASM970.Lib.ipropsapi;
using ASM970.monitor.WriteLog;


namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// UserView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : UserControl, IDisposable
    {
            #region Variables
                //-- 各ImageWindowファンクション にて個別に記録する フィッシュアイのモードを記録する変数 --------
                public int FisheyeImageMode                  
                {
                    // Written by opeSetImageInfo from the matched ClsImageInfo (12 when nothing
                    // matches) and overwritten by every GetFisheyeImageMode call.
                    get{return _FisheyeImageMode;}
                    set{_FisheyeImageMode=value;}
                }                                                           
                /// <summary>
                /// opeSetImageInfo raises this from 0 to 1 when the camera model is in
                /// FisheyeSupportModel, and sets 1 when no entry matches.
                /// </summary>
                public int JpegImageType                  
                {
                    get{return _JpegImageType;}
                    set{_JpegImageType=value;}
                }           
                /// <summary>
                /// Values 0 to 3 select top left, top right, bottom left and bottom right in
                /// SelectAreaFrameDispUpdate and crop IDs 1 to 4 in FCropZoom; any other value
                /// clears the frame there and zooms crop 1 here.
                /// </summary>
                public int QuadPTZSelectArea
                {
                    get{return _QuadPTZSelectArea;}
                    set{_QuadPTZSelectArea=value;}
                }
                
                public bool QuadPTZSelectAreaVisible
                {
                    get{ return _QuadPTZSelectAreaVisible; }
                    // Every assignment, even of the same value, redraws the selection frame at
                    // once, so it can also start the retry timer.
                    set
                    {
                        _QuadPTZSelectAreaVisible = value;
                        SelectAreaFrameDispUpdate();
                    }
                }
                                     
                #region Public members
                //-------------------------------------------------------
                //    カメラの台数分生成されるので、親から設定する
                //-------------------------------------------------------
                public List<ClsImageInfo> ImageInfoList
                {
                    // Parent-supplied list searched by getImageInfo and CameraModel; while it is
                    // null every lookup finds no entry.
                    get;
                    set;
                }
                /// <summary>
                /// Returns the first entry whose IPAddress and Channel both equal the arguments; a
                /// null or empty address, a null list or no match gives null. The address match is
                /// exact string equality, so the formatting must agree.
                /// </summary>
                private ClsImageInfo getImageInfo(String IPA, int ch)
                {
                    ClsImageInfo retInfo = null;
                    if (!String.IsNullOrEmpty(IPA) && ImageInfoList != null)
                    {
                        foreach (ClsImageInfo dev in ImageInfoList)
                        {
                            if (IPA.Equals(dev.IPAddress)
                                && ch.Equals(dev.Channel))
                            {
                                retInfo = dev;
                                break;
                            }
                        }
                    }
                    return retInfo;
                }
                public void opeSetImageInfo(String strIPAddress,int Channel)
                {
                    ClsImageInfo data = getImageInfo(strIPAddress, Channel);
                    if (data != null)
                    {
                        this.FisheyeImageMode = data.ImageMode;           // 装置の歪補正方式 : 追加コード(@c@) previewWindow[i].FisheyeImageMode  GetFisheyeImageMode出力値
                        this.JpegImageType = data.ImageType;              // JPEG画像形状 : 追加コード(@c@) CamDigiptzInfo.ImageType  0 未取得 1 CIRCLE 2 CROP 3 NORMAL
                        // IsFisheyeCamera looks the model up through IPAddr and DispCH, not
                        // through the arguments passed here, so this promotion follows the view's
                        // current address and channel.
                        if (IsFisheyeCamera() && this.JpegImageType == 0) 
                        {// フィッシュアイカメラの場合、フィッシュアイモードはAuto(0)で来る
                            this.JpegImageType = 1;
                        }
                        // Values 0, 1 and 2 map to Ceiling, Wall and UpsideDown; any other value,
                        // e.g. 5, falls back to Ceiling just like 0.
                        if (data.InstallationMethod == 0)          //set 0(Normal)
                        {
                            this.InstallationMethod = InstallationMethodType.Ceiling;
                        }
                        else if (data.InstallationMethod == 1)       //set 1(Installation Method:Wall)
                        {
                            this.InstallationMethod = InstallationMethodType.Wall;
                        }
                        else if (data.InstallationMethod == 2)  //set 2(UputsideDown)
                        {
                            this.InstallationMethod = InstallationMethodType.UpsideDown;
                        }
                        else
                        {
                            this.InstallationMethod = InstallationMethodType.Ceiling;
                        }
                    }
                    else
                    {
                        // With no matching entry fixed defaults replace whatever the view held
                        // before: mode 12, type 1 and Ceiling.
                        this.FisheyeImageMode = 12;    // 装置の歪補正方式 : 追加コード(@c@) previewWindow[i].FisheyeImageMode  GetFisheyeImageMode出力値
                        this.JpegImageType = 1;
                        this.InstallationMethod = InstallationMethodType.Ceiling;
                    }
                    // Logs the final values, so the line shows defaults or the promoted
                    // JpegImageType rather than the raw entry.
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString(System.Globalization.CultureInfo.InvariantCulture) + " opeSetImageInfo strIPAddress[" + strIPAddress + "] channel[" + Channel.ToString(System.Globalization.CultureInfo.InvariantCulture) + "] ImageMode[" + FisheyeImageMode.ToString() + "] ImageType[" + JpegImageType.ToString()+ "] InstallationMethod[" + this.InstallationMethod.ToString()+ "]", LogLevel.Info);
                }
                
                /// <summary>
                /// Model names that IsFisheyeCamera treats as fisheye; List.Contains matches
                /// exactly and case-sensitively, and while the list is null no camera counts as
                /// fisheye.
                /// </summary>
                public List<String> FisheyeSupportModel
                {
                    get;
                    set;
                }
                #endregion

            #endregion

        public System.Windows.Visibility AudioSndMarkVisible
        {
            get
            {
                return this.UsrViewTitle.AudioSndMark_Visible;
            }
            set
            {
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " setAudioRcvMarkVisible Visible[" + value.ToString() + "]", LogLevel.Info);
                // Only this mark's setter logs. Off the UI thread the assignment runs through
                // Dispatcher.Invoke at Render priority, which is synchronous, so the caller waits
                // until the title bar holds the new value.
                if (this.Dispatcher.CheckAccess())
                {
                    this.UsrViewTitle.AudioSndMark_Visible = value;
                }
                else
                {                    
                    Action act = () =>
                    {
                        this.UsrViewTitle.AudioSndMark_Visible = value;
                    };
                    this.Dispatcher.Invoke(DispatcherPriority.Render, act);
                    act = null;
                }
            }             
        }
        public System.Windows.Visibility AudioRcvErrorMarkVisible
        {
            get
            {
                return this.UsrViewTitle.AudioRcvErrorMark_Visible;
            }
            set
            {
                // Same UI-thread marshalling as AudioSndMarkVisible, without the log line.
                if (this.Dispatcher.CheckAccess())
                {
                    this.UsrViewTitle.AudioRcvErrorMark_Visible = value;
                }
                else
                {
                    Action act = () =>
                    {
                        this.UsrViewTitle.AudioRcvErrorMark_Visible = value;
                    };
                    this.Dispatcher.Invoke(DispatcherPriority.Render, act);
                    act = null;
                }
            }
        }
        public System.Windows.Visibility AudioSndErrorMarkVisible
        {
            get
            {
                return this.UsrViewTitle.AudioSndErrorMark_Visible;
            }
            set
            {
                // Same marshalling pattern again, for the send-error mark.
                if (this.Dispatcher.CheckAccess())
                {
                    this.UsrViewTitle.AudioSndErrorMark_Visible = value;
                }
                else
                {
                    Action act = () =>
                    {
                        this.UsrViewTitle.AudioSndErrorMark_Visible = value;
                    };
                    this.Dispatcher.Invoke(DispatcherPriority.Render, act);
                    act = null;
                }
            }
        }

        #region IDispose Methods

        public void Dispose()
        {
            // Runs the Dispose(bool) overload with true, then SuppressFinalize so a finalizer, if
            // one exists, does not repeat the cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Wrapped EV events
        /// <summary>
        /// Backing delegates for the custom event accessors below; each stays null until a handler
        /// is added, which is how MonitorInfoUpdate detects that nobody is listening.
        /// </summary>
        private EventHandler<EventArgs> _evPlayLive, _evMonitorInfoUpdate, _evGetPicturePosition, _evClearImage, _evCheckMonitorInfoRegisterd, _evMute;
        private EventHandler<PlayControlArgs> _evPlayControl;
        private EventHandler<EventArgsString> _evSaveImage;
        public event EventHandler<EventArgs> evPlayLive
        {
            add { _evPlayLive += value; }
            remove { _evPlayLive -= value; }
        }
        public event EventHandler<PlayControlArgs> evPlayControl
        {
            add { _evPlayControl += value; }
            remove { _evPlayControl -= value; }
        }
        public IntPtr GetUserControlHandle()
        {
           // Returns userEvAPI.Handle unchanged.
           return this.userEvAPI.Handle;
        }
        public event EventHandler<EventArgs> evMonitorInfoUpdate
        {
            add { _evMonitorInfoUpdate += value; }
            remove { _evMonitorInfoUpdate -= value; }
        }
        /// <summary>
        /// Raises evMonitorInfoUpdate synchronously on the caller's thread and returns 0 once the
        /// handlers have run, or returns -1 when no handler is attached.
        /// </summary>
        private int MonitorInfoUpdate()
        {
            if (_evMonitorInfoUpdate != null)
            {
                _evMonitorInfoUpdate(this, new EventArgs());
            }
            else
            {//send event handler is null
                return -1;
            }
            return 0;  
        }
        public event EventHandler<EventArgs> evGetPicturePosition
        {
            add { _evGetPicturePosition += value; }
            remove { _evGetPicturePosition -= value; }
        }
        public event EventHandler<EventArgsString> evSaveImage
        {
            add { _evSaveImage += value; }
            remove { _evSaveImage -= value; }
        }
        public event EventHandler<EventArgs> evClearImage
        {
            add { _evClearImage += value; }
            remove { _evClearImage -= value; }
        }
        /// <summary>
        /// Public pass-throughs that let other code feed error and play-status notifications
        /// straight into the private ASR500 handlers without subscribing to an event.
        /// </summary>
        public void ASR500_OnErrorDirectCall(object sender, ErrorArgs data)
        {
            this.ASR500_OnError(sender, data);
        }
        public void ASR500_OnPlayStatusDirectCall(object sender, PSAPIPlayStatusArgs data)
        {
            this.ASR500_OnPlayStatus(sender, data);
        }
        
        public event EventHandler<EventArgs> evCheckMonitorInfoRegisterd
        {
            add { _evCheckMonitorInfoRegisterd += value; }
            remove { _evCheckMonitorInfoRegisterd -= value; }
        }
        public event EventHandler<EventArgs> evMute
        {
            add { _evMute += value; }
            remove { _evMute -= value; }
        }
        #endregion

    #region フレーム表示器＆CROPフレーム＆ズーム処理
        /// <summary>
        /// 指定した表示器にCROPフレームを設定する
        /// </summary>
        /// <param name="cropWidth">クロップ幅</param>
        /// <param name="cropHeight">クロップ高</param>
        /// <param name="imageWidth">画像幅</param>
        /// <param name="imageHeight">画像高</param>
        /// <returns></returns>
        public int SetFCropSize(int cropWidth, int cropHeight, int imageWidth, int imageHeight)
        {
            // -1 survives only when the child is null; ASR500 yields 0, otherwise the result of
            // the last child call is returned.
            int ret = -1; // 初期値はNG
            if (DeviceType == UserView .DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    // Reads the current crop size first. If all four stored values already match,
                    // the read's status is returned and nothing is sent. Example: stored 640x480
                    // on 1920x1080 and a call with the same four numbers sends nothing, while
                    // changing cropWidth to 800 sends the whole set and logs it.
                    ret = ((UserPsapi)this.windowsFormsHost1.Child).GetFCropSize();
                    if (
                        ((UserPsapi)this.windowsFormsHost1.Child).FCropSizeCropW != cropWidth
                        || ((UserPsapi)this.windowsFormsHost1.Child).FCropSizeCropH != cropHeight
                        || ((UserPsapi)this.windowsFormsHost1.Child).FCropSizeImageW != imageWidth
                        || ((UserPsapi)this.windowsFormsHost1.Child).FCropSizeImageH != imageHeight
                        )
                    {
                        ret = ((UserPsapi)this.windowsFormsHost1.Child).SetFCropSize(cropWidth, cropHeight, imageWidth, imageHeight);
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " SetFCropSize cropWidth:[" + cropWidth.ToString() + "] cropHeight:[" + cropHeight.ToString() + "] imageWidth:[" + imageWidth.ToString() + "] imageHeight:[" + imageHeight.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.Info);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// 指定した表示器のCROPフレームの位置を設定する
        /// </summary>
        /// <param name="cropID">クロップID</param>
        /// <param name="xPos">位置(X)</param>
        /// <param name="yPos">位置(y)</param>
        /// <param name="imageWidth">画像幅</param>
        /// <param name="imageHeight">画像高</param>
        /// <returns></returns>
        public int SetFCropPos(int cropID, int xPos, int yPos, int imageWidth, int imageHeight)
        {
            int ret = -1; // 初期値はNG
            if (DeviceType == DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    // Same read-compare-write pattern as SetFCropSize, keyed by cropID:
                    // GetFCropPos(cropID) refreshes FCropPosX/Y and the image size, and
                    // SetFCropPos is sent only when any of the four differs.
                    ret = ((UserPsapi)this.windowsFormsHost1.Child).GetFCropPos(cropID);
                    if (((UserPsapi)this.windowsFormsHost1.Child).FCropPosX != xPos
                        || ((UserPsapi)this.windowsFormsHost1.Child).FCropPosY != yPos
                        || ((UserPsapi)this.windowsFormsHost1.Child).FCropPosImageW != imageWidth
                        || ((UserPsapi)this.windowsFormsHost1.Child).FCropPosImageH != imageHeight
                        )
                    {
                        ret = ((UserPsapi)this.windowsFormsHost1.Child).SetFCropPos(cropID, xPos, yPos, imageWidth, imageHeight);
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " SetFCropPos cropID:[" + cropID.ToString() + "] xPos:[" + xPos.ToString() + "] yPos:[" + yPos.ToString() + "] imageWidth:[" + imageWidth.ToString() + "] imageHeight:[" + imageHeight.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.Info);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// CROPフレーム情報を、表示器から取得する
        /// </summary>
        /// <param name="xPos">X位置</param>
        /// <param name="yPos">Y位置</param>
        /// <param name="imageWidth">クロップ幅</param>
        /// <param name="imageHeight">クロップ高</param>
        /// <returns></returns>
        public int GetFCropPos(int cropID, out int xPos, out int yPos, out int imageWidth, out int imageHeight)
        {
            // Outputs start at zero so they are always assigned; for ASR500 or a null child the
            // method returns 0 with all four still zero.
            int ret = 0;
            xPos = 0;
            yPos = 0;
            imageWidth = 0;
            imageHeight = 0;

            if (DeviceType == DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    // The status comes from the read; the four outputs are copied from the child's
                    // properties afterwards, whatever that status is.
                    ret = ((UserPsapi)this.windowsFormsHost1.Child).GetFCropPos(cropID);
                    xPos = ((UserPsapi)this.windowsFormsHost1.Child).FCropPosX;
                    yPos = ((UserPsapi)this.windowsFormsHost1.Child).FCropPosY;
                    imageWidth = ((UserPsapi)this.windowsFormsHost1.Child).FCropPosImageW;
                    imageHeight = ((UserPsapi)this.windowsFormsHost1.Child).FCropPosImageH;
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " GetFCropPos FCropPosX:[" + xPos.ToString() + "] FCropPosY:[" + yPos.ToString() + "] FCropPosImageW:[" + imageWidth.ToString() + "] FCropPosImageH:[" + imageHeight.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.Info);

                }
            }
            return ret;
        }

        /// <summary>
        /// Cropの動作モードを設定する
        /// </summary>
        /// <param name="Mode">動作モード</param>
        /// <returns></returns>
        public int SetFCropStyle(int Mode)
        {
            int ret = -1; // 初期値はNG
            if (this.DeviceType==UserView.DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    // Public mode 2 is stored on the child as 7, while 0 and 1 pass through
                    // unchanged; any other Mode leaves FCropStyle untouched and ret at -1, which
                    // is still logged.
                    switch (Mode)
                    {
                        case 0:
                            ((UserPsapi)this.windowsFormsHost1.Child).FCropStyle = 0;
                            ret = 0;
                            break;
                        case 1:
                            ((UserPsapi)this.windowsFormsHost1.Child).FCropStyle = 1;
                            ret = 0;
                            break;
                        case 2:
                            ((UserPsapi)this.windowsFormsHost1.Child).FCropStyle = 7;
                            ret = 0;
                            break;
                    }

                    
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() +" SetFCropStyle Mode:[" + Mode.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.Info);

                }
            }
            return ret;

        }
        /// <summary>
        /// Cropの動作モードを取得する
        /// </summary>
        /// <returns>動作モード</returns>
        public int GetFCropStyle()
        {
            int ret = 0;
            if (this.DeviceType==UserView .DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    int fcropstyle = ((UserPsapi)this.windowsFormsHost1.Child).FCropStyle;
                    // Inverse of SetFCropStyle: stored 7 reads back as 2; an unexpected stored
                    // value, e.g. 3, leaves ret at 0, the same as mode 0.
                    switch (fcropstyle)
                    {
                        case 0:                  // スキャン変換モード
                            ret = 0;
                            break;
                        case 1:                  // 速度重視モード
                            ret = 1;
                            break;
                        case 7:                  // 動き/画質重視モード（3/7モード）
                            ret = 2;
                            break;
                    }
                    
                   lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " GetFCropStyle fcropstyle:[" + fcropstyle.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.Info);
                }

            }
            return ret;

        }


        /// <summary>
        /// 装置の歪補正方式を取得
        /// </summary>
        /// <returns></returns>
        public int GetFisheyeImageMode()
        {
            // Whatever branch runs, the result is written to FisheyeImageMode afterwards, so even
            // the ASR500 path overwrites the value set by opeSetImageInfo.
            int ret = 0;
            string retstr = string.Empty;   // デバッグ出力用

            if (this.DeviceType==UserView .DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                // ASR500 and a null child yield 0 here, not the converter's fallback of 19,
                // because no string is converted.
                if (this.windowsFormsHost1.Child != null)
                {
                    retstr = ((UserPsapi)this.windowsFormsHost1.Child).GetInfoString("Fisheye_ImageMode");
                    ret = FisheyeImageModeStringToInt(retstr);
                }
            }
            // 値を設定
            FisheyeImageMode = ret;
            // オリジナルのフィッシュアイ情報取得メソッドのリターン値を出力
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " GetFisheyeImageMode ret:[" + retstr + "] FisheyeImageMode:[" + ret + "]", LogLevel.Info);
            
            return ret;
        }
        /// <summary>
        /// GetFisheyeImageModeの文字列情報を Properties.FisheyeImageMode（中身はImageMode定数）に変換
        /// </summary>
        /// <param name="imgmode">文字列</param>
        /// <returns>ImageMode定数</returns>
        public int FisheyeImageModeStringToInt(string imgmode)
        {
            int ret = 0;
            // Exact, case-sensitive match. No case returns 19, so an unknown, empty or null string
            // (a null switch value falls to default) maps to 19 and cannot be told apart from a
            // listed mode.
            switch (imgmode)
            {
                case "3m_fisheye":
                    ret = 11;
                    break;
                case "1.3m_fisheye":
                    ret = 12;
                    break;
                case "SinglePTZ":
                    ret = 24;
                    break;
                case "QuadPTZ":
                    ret = 23;
                    break;
                case "panorama":
                    ret = 31;
                    break;
                case "1m_panorama":
                    ret = 8;
                    break;
                case "wpanorama":
                    ret = 22;
                    break;
                case "1m_wpanorama":
                    ret = 2;
                    break;
                case "panorama_SinglePTZ":
                    ret = 10;
                    break;
                case "panorama_QuadPTZ":
                    ret = 9;
                    break;
                case "wpanorama_SinglePTZ":
                    ret = 6;
                    break;
                case "wpanorama_QuadPTZ":
                    ret = 5;
                    break;
                case "panorama_1.3m_fisheye":
                    ret = 17;
                    break;
                case "1m_panorama_1.3m_fisheye":
                    ret = 18;
                    break;
                case "wpanorama_1.3m_fisheye":
                    ret = 14;
                    break;
                case "1m_wpanorama_1.3m_fisheye":
                    ret = 15;
                    break;
                case "1.3m_fisheye_QuadPTZ":
                    ret = 16;
                    break;
                case "4stream":
                    ret = 13;
                    break;
                case "4m_fisheye":	//-- @h4@	group1(ch1の全領域)返却を追加
                    ret = 20;
                    break;
                case "9m_fisheye":	//-- @h4@	group2(ch234の全領域)返却を追加
                    ret = 21;
                    break;
                //-- 4m
                case "4m_fisheye_wpanorama":
                    ret = 25;
                    break;
                case "4m_fisheye_QuadPTZ":
                    ret = 26;
                    break;
                case "4m_fisheye_panorama":
                    ret = 27;
                    break;
                //-- 8m
                case "8m_fisheye_wpanorama":
                    ret = 28;
                    break;
                case "8m_fisheye_QuadPTZ":
                    ret = 29;
                    break;
                case "8m_fisheye_panorama":
                    ret = 30;
                    break;

                // Fallback for every string not listed above.
                default:
                    ret = 19;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// フレーム表示器＆CROPフレーム＆ズーム処理
        /// ここまで。フレーム表示器＆CROPフレーム＆ズーム処理
        /// </summary>
        #endregion

        public int GetDevCurrentInfo()
        {
            int ret = -1;
            // No DeviceType check here: a null child returns 0; otherwise the child's
            // GetDevCurrentInfo value is returned and logged.
            if (this.windowsFormsHost1.Child != null)
            {
                ret = ((UserPsapi)this.windowsFormsHost1.Child).GetDevCurrentInfo;
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " GetDevCurrentInfo ret:[" + ret + "]", LogLevel.Info);
            }
            else
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// QuadPTZ選択状態のフレームを表示
        /// </summary>
        /// <returns></returns>
        private int SelectAreaFrameDispUpdate()
        {
            // Returns BoxOperation's status, which the retry logic at the end inspects whichever
            // branch produced it.
            int ret = -1;                
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " SelectAreaFrameDispUpdate", LogLevel.Info);

            // These three values are the only commands used: show with frameDisp draws a single
            // box, and show with graphicsWindow_hide clears every frame.
            const int graphicsWindow_show = 9;
            const int graphicsWindow_hide = 0;
            const int frameDisp = 1;

            // ASR500 views always clear, whatever QuadPTZSelectArea and the visibility flag hold.
            if (DeviceType == DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = BoxOperation(
                    graphicsWindow_show		// 1: GraphicsWindow表示
                    , graphicsWindow_hide						// 2：初期化（全フレーム削除）
                    , 0                     // 3：フレーム間隔(色指定）
                    , 0						// 4：線幅
                    , 0						// 5：左上ｘ座標
                    , 0						// 6: 左上ｙ座標
                    , 0						// 7: 右上ｘ座標
                    , 0						// 8: 右上ｙ座標
                    );
            }
            else
            {
                if (this.QuadPTZSelectAreaVisible)
                {
                    // This status is overwritten by BoxOperation in every branch below; only the
                    // PicturePos values read next feed the frame.
                    ret = this.GetPicturePosition;
                    int width = this.PicturePosBottomX - this.PicturePosTopX;
                    int height = this.PicturePosBottomY - this.PicturePosTopY;
                    // A zero or negative span is replaced by ImageWidth or ImageHeight so the
                    // quadrants still get a size.
                    if (width <= 0)
                    {
                        width = Convert.ToInt32(this.ImageWidth);
                    }
                    if (height <= 0)
                    {
                        height = Convert.ToInt32(this.ImageHeight);
                    }
                    // Example: top (100,50) and bottom (740,530) give width 640 and height 480, so
                    // x1=420 and y1=290; area 1 then draws from (420,50) to (740,290). Integer
                    // halving puts an odd pixel in the right or bottom quadrants: width 641 still
                    // gives x1=420 and a right half 321 wide.
                    int x1 = this.PicturePosTopX + (width / 2);
                    int y1 = this.PicturePosTopY + (height / 2);
                    // Index i of the four arrays holds the corners of quadrant i, in the same 0 to
                    // 3 order as QuadPTZSelectArea.
                    int[] leftX = { this.PicturePosTopX, x1, this.PicturePosTopX, x1 };
                    int[] topY = { this.PicturePosTopY, this.PicturePosTopY, y1, y1 };
                    int[] rightX = { x1, this.PicturePosTopX + width, x1, this.PicturePosTopX + width };
                    int[] bottomY = { y1, y1, this.PicturePosTopY + height, this.PicturePosTopY + height };
                    switch (QuadPTZSelectArea)
                    {
                        case 0:	//Top Left   
                            // Each quadrant case draws one box in SelectAreaColor with line width
                            // 3.
                            ret = BoxOperation(
                                graphicsWindow_show		// 1: GraphicsWindow表示
                                , frameDisp					// 2：フレーム指定
                                , SelectAreaColor           // 3：フレーム間隔(色指定）
                                , 3						// 4：線幅
                                , leftX[0]			    // 5：左上ｘ座標
                                , topY[0]				// 6: 左上ｙ座標
                                , rightX[0]				// 7: 右上ｘ座標
                                , bottomY[0]			// 8: 右上ｙ座標
                                );
                            break;
                        case 1:	//Top Right
                            ret = BoxOperation(
                                graphicsWindow_show		// 1: GraphicsWindow表示
                                , frameDisp					// 2：フレーム指定
                                , SelectAreaColor           // 3：フレーム間隔(色指定）
                                , 3						// 4：線幅
                                , leftX[1]			    // 5：左上ｘ座標
                                , topY[1]				// 6: 左上ｙ座標
                                , rightX[1]				// 7: 右上ｘ座標
                                , bottomY[1]			// 8: 右上ｙ座標
                                );
                            break;
                        case 2:	//Bottom Left
                            ret = BoxOperation(
                                graphicsWindow_show		// 1: GraphicsWindow表示
                                , frameDisp					// 2：フレーム指定
                                , SelectAreaColor           // 3：フレーム間隔(色指定）
                               , 3						// 4：線幅
                                , leftX[2]			    // 5：左上ｘ座標
                                , topY[2]				// 6: 左上ｙ座標
                                , rightX[2]				// 7: 右上ｘ座標
                                , bottomY[2]			// 8: 右上ｙ座標
                                );
                            break;
                        case 3:	//Bottom Right
                            ret = BoxOperation(
                                graphicsWindow_show		// 1: GraphicsWindow表示
                                , frameDisp					// 2：フレーム指定
                                , SelectAreaColor           // 3：フレーム間隔(色指定）
                                , 3						// 4：線幅
                                , leftX[3]			    // 5：左上ｘ座標
                                , topY[3]				// 6: 左上ｙ座標
                                , rightX[3]				// 7: 右上ｘ座標
                                , bottomY[3]			// 8: 右上ｙ座標
                                );
                            break;
                        default:
                            // Out-of-range areas send the clear command instead of drawing.
                            ret = BoxOperation(
                                graphicsWindow_show		// 1: GraphicsWindow表示
                                ,graphicsWindow_hide		// 2：初期化（全フレーム削除）
                                ,0						// 3: 現在選択中のフレームのみ
                                ,0						// 4：線幅
                                ,0					// 5：左上ｘ座標
                                ,0					// 6: 左上ｙ座標
                                ,0					// 7: 右上ｘ座標
                                ,0					// 8: 右上ｙ座標
                                );
                            break;
                    }
                }
                else
                {
                    // Hidden selection: every frame is cleared.
                    ret = BoxOperation(
                        graphicsWindow_show		// 1: GraphicsWindow表示
                        , graphicsWindow_hide						// 2：初期化（全フレーム削除）
                        , 0                     // 3：フレーム間隔(色指定）
                        , 0						// 4：線幅
                        , 0						// 5：左上ｘ座標
                        , 0						// 6: 左上ｙ座標
                        , 0						// 7: 右上ｘ座標
                        , 0						// 8: 右上ｙ座標
                        );                        
                }
            }
            //IPSAPI:[malfunction] retry timer setting 初期設定時にCanvasがまだ空でエラーが発生している場合があるので再設定を試みる
            if (ret != 0)
            {
                // Folds the status into a short code: the part above ten million, times 1000, plus
                // the last three digits. Example: -10000003 gives -1*1000 + -3 = -1003, since C#
                // division and remainder truncate toward zero and keep both parts negative. Only
                // -1003 retries; other failures leave the counter as it is.
                int ret2 = (ret / 10000000) * 1000 + (ret % 1000);    //-- @c4@
                if (ret2 == -1003)
                {
                    // Counts consecutive -1003 results. A success resets it to 0, and when it
                    // reaches 10 it is reset without scheduling, which ends that series of
                    // retries.
                    SelectAreaFrameDispUpdateRetryCount++;
                    if (SelectAreaFrameDispUpdateRetryCount < 10)
                    {
                        // The timer is created on this control's dispatcher only when none exists;
                        // the Tick handler discards it after one shot, so each retry builds a new
                        // one.
                        if (SelectAreaFrameDispUpdateTimer == null)
                        {
                            SelectAreaFrameDispUpdateTimer = new DispatcherTimer(DispatcherPriority.Normal, this.Dispatcher);
                            SelectAreaFrameDispUpdateTimer.Interval = TimeSpan.FromMilliseconds(RETRYTIMER_INTERVAL);
                            SelectAreaFrameDispUpdateTimer.Tick += new EventHandler(this.SelectAreaFrameDispUpdateTimer_Tick);
                        }
                        SelectAreaFrameDispUpdateTimer.Start();
                        System.Diagnostics.Trace.WriteLine("[CALL]### SelectAreaFrameDispUpdate : error[" + ret2.ToString() + "]  Retry timer start.");
                    }
                    else
                    {
                        SelectAreaFrameDispUpdateRetryCount = 0;
                    }
                }
            }
            else
            {
                SelectAreaFrameDispUpdateRetryCount = 0;
            }
            return ret;
        }
 
        //Handler : FramedisplayUpdate retry timer
        private void SelectAreaFrameDispUpdateTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: stop and unhook before dropping the timer so it cannot fire again, then
            // redraw, which may schedule a fresh timer. The removal works because delegates for
            // the same target and method compare equal.
            SelectAreaFrameDispUpdateTimer.Stop();
            SelectAreaFrameDispUpdateTimer.Tick -= new EventHandler(SelectAreaFrameDispUpdateTimer_Tick);
            SelectAreaFrameDispUpdateTimer = null;
            this.SelectAreaFrameDispUpdate();
        }

        public int SetDevMaxChannel()
        {
            // DeviceType 2 with a Model equal to ModelStr_Fisheye4Stream or ModelStr_4KCropping
            // gets 4 channels, other type 2 models get 1, and every other device type gets 0; the
            // method returns 0 in each case.
            if (DeviceType == 2) //2 4CH
            {
                if (ModelStr_Fisheye4Stream.Equals(this.Model) || ModelStr_4KCropping.Equals(this.Model))
                {
                    ((UserPsapi)this.windowsFormsHost1.Child).DevMaxChannel = 4;
                }
                else
                {
                    ((UserPsapi)this.windowsFormsHost1.Child).DevMaxChannel = 1;
                }                
            }
            else
            {
                ((UserPsapi)this.windowsFormsHost1.Child).DevMaxChannel = 0;
            }
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " SetDevMaxChannel:[" + ((UserPsapi)this.windowsFormsHost1.Child).DevMaxChannel.ToString() + "]", LogLevel.Info);
            return 0;
        }

        public bool IsFisheyeCamera()
        {
            // An empty model, a null FisheyeSupportModel or a model missing from the list all give
            // false.
            String model = this.CameraModel;
            if (!String.IsNullOrEmpty(model))
            {
                if (this.FisheyeSupportModel != null &&
                    this.FisheyeSupportModel.Contains(model))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        public string CameraModel
        {
            get
            {
                // Looks up by the view's current IPAddr and DispCH; with no matching entry the
                // model is an empty string, which IsFisheyeCamera treats as not fisheye.
                ClsImageInfo data = getImageInfo(this.IPAddr, this.DispCH);
                if (data != null)
                {
                    return data.Model;
                }
                return string.Empty;
            }
        }
        

        public int FCropZoom(int zoomValue)
        {
            int ret = -1; // 初期値はNG
            if (this.DeviceType==UserView.DeviceType_ASR500)
            {   // Panels/Windows外から呼ばれた
                ret = 0;
            }
            else
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    int cropID = 0;
                    // Quadrants 0 to 3 map to crop IDs 1 to 4; any other area uses crop 1.
                    switch (this.QuadPTZSelectArea)
                    {
                        case 0:
                            cropID = 1;
                            break;
                        case 1:
                            cropID = 2;
                            break;
                        case 2:
                            cropID = 3;
                            break;
                        case 3:
                            cropID = 4;
                            break;
                        default:
                            cropID = 1;
                            break;
                    }

                    int cropZoom = 0;
                    // zoomValue 1000 and 0 return 0 at once without touching the child. 10 is an
                    // absolute reset to 10, not a step, so a relative step of exactly 10 cannot be
                    // requested. Every other value is added to the current zoom.
                    if (zoomValue == 1000)              // max(Z+)
                    {
                        return 0;
                    }
                    else if (zoomValue == 0)            // min(Z-)
                    {
                        return 0;
                    }
                    else if (zoomValue == 10)    // init(return default)
                    {
                        cropZoom = 10;
                    }
                    else
                    {
                        //-- @zoom@ ここから------------
                        ret = ((UserPsapi)this.windowsFormsHost1.Child).GetFCropZoom(cropID);
                        // If reading the current zoom fails, -1 is returned before anything is
                        // sent.
                        if (ret != 0)
                        {
                            return-1;
                        }
                        cropZoom = ((UserPsapi)this.windowsFormsHost1.Child).FCropZoomValue;
                        cropZoom += zoomValue;
                        //-- @zoom@ ここまで------------
                    }

                    //-- @zoom@ ここから------------                    
                    if (cropZoom < 10)
                    {
                        // Clamp to 10..80: current 75 plus step 8 gives 83 and is sent as 80;
                        // current 15 plus step -20 gives -5 and is sent as 10.
                        cropZoom = 10;
                    }
                    else if (80 < cropZoom)
                    {
                        cropZoom = 80;
                    }
                    ((UserPsapi)this.windowsFormsHost1.Child).GetFCropZoom(cropID);
                    // The zoom is read again, and SetFCropZoom is sent only when the clamped value
                    // differs from it, so repeated steps at a limit send nothing.
                    if (((UserPsapi)this.windowsFormsHost1.Child).FCropZoomValue != cropZoom)
                    {
                        ret = ((UserPsapi)this.windowsFormsHost1.Child).SetFCropZoom(cropID, cropZoom);
                        this.lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum.ToString() + " FCropZoom zoomValue:[" + zoomValue.ToString() + "] cropID:[" + cropID.ToString() + "] zoom:[" + cropZoom.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.Info);
                    }
                    //-- @zoom@ ここまで------------
                }
            }

            return ret;

        }

      
    }
}
