/*
 * A topmost WinForms window that shows live frames from a networked camera through the UserPsapi
 * control. The user drags up to four numbered markers over the fisheye image to pick crop points.
 * setPSAPI has to be called before the form loads. Load opens the control and requests the first
 * frame only if setPSAPI succeeded, then polls with a one-shot timer that is restarted after each
 * tick whose ImageUpdate returns 0. Each frame arrival turns off further refresh events and sends
 * PlayControl on the GUI thread. SetCropPos and GetCropPos convert between caller image
 * coordinates and marker centres scaled by the control's current size. Failing camera calls stop
 * the timer and raise ErrorOccurred.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.ResolveHost;

namespace ASM970.monitor.ImageWindow
{
    public partial class FisheyeControlWF : Form
    {
        /// <summary>
        /// Timeout value passed to ResolveHostName in setPSAPI.
        /// </summary>
        private const int TIMER_RESOLVEHOST_VAL = 5000;     // ホスト名解決タイムアウト時間
        // イベント系(FisheyeControl専用)
        public EventHandler ClosingFisheControl;
        /// <summary>
        /// Raised through BeginInvoke by ErrorOccurredProcessing after a failing Open, PlayLive or
        /// PlayControl call.
        /// </summary>
        public EventHandler ErrorOccurred;
        /// <summary>
        /// Values copied into userPSAPI by setPSAPI; DispCH is not set on the control but is the
        /// channel passed to PlayLive.
        /// </summary>
        public struct PSAPISettings
        {
            public string IPAddr;           // IPｱﾄﾞﾚｽ
            public int HttpPort;            // HTTPﾎﾟｰﾄ
            public int DispCH;              // 表示ch番号
            public int DeviceType;
            public string UserName;
            public string Password;
            public int StreamFormat;
            public int StreamNumber;
            public int InternetMode;
            public int JPEGResolution;
            public int MPEG4Resolution;
            public int H264Resolution;
            public int MulticastAutoConf;
        }

        // その他処理用変数
        private System.Timers.Timer ImageUpdateTimer;       // 画像更新タイマー
        /// <summary>
        /// When false, ImageUpdate returns 0 without calling the camera, so the timer keeps ticking
        /// but the picture stops changing.
        /// </summary>
        private bool _ImageUpdateEnable = true;             // 更新許可フラグ（呼出し側がｺﾝﾄﾛｰﾙする）
        /// <summary>
        /// Set only by a successful setPSAPI; Open, PlayLive and Close are all skipped while it is
        /// false.
        /// </summary>
        private bool IsSetPSAPI;
        private PSAPISettings _PSAPISettingInfo = new PSAPISettings();       // LorvolinPSAPI用設定

        // Fisheye Control pramater
        private Point Pos1 = new Point();
        /// <summary>
        /// Crop points in control pixels; they hold marker centres, not label corners, and are
        /// overwritten by both SetCropPos and GetCropPos.
        /// </summary>
        private Point Pos2 = new Point();
        private Point Pos3 = new Point();
        private Point Pos4 = new Point();
        /// <summary>
        /// 1 shows only marker 1 and 2 shows all four; the setter forces any other value to 1.
        /// </summary>
        private int _FisheyeControlMode = 1;
        /// <summary>
        /// Raised when a left-button drag of a marker ends, with the dragged label as sender.
        /// </summary>
        public EventHandler CropPosChange;
        public FisheyeControlWF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load時機能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FisheyeControlWF_Load(object sender, EventArgs e)
        {
            int ret = 0;

            // レジストリ読込準備
            ClsRegAccess regRead = new ClsRegAccess();
            Text = Properties.Resources.FisheyeControl;  // Fisheye Control

            // PSAPI初期セット開始
            userPSAPI.OnImageRefresh += new EventHandler<ASM970.Lib.ipropsapi.NONEArgs>(userPSAPI_OnImageRefresh);
            userPSAPI.OnError += new EventHandler<ASM970.Lib.ipropsapi.OnErrorArgs>(userPSAPI_OnError);
            userPSAPI.OnErrorEnable = 1;    //エラー監視
            // Returns -1 when setPSAPI was not called, so the form stays without a timer; a
            // negative result from the control itself also raises ErrorOccurred.
            ret = this.UserPsapi_Open();
            if (ret < 0)
            {
                regRead = null;
                return;
            }

            // The first frame is requested at once rather than after one interval; a failure here
            // also leaves the timer unstarted.
            ret = ImageUpdate();
            if (ret != 0)
            {
                regRead = null;
                return;
            }

            // 画像更新間隔を取得
            string keyName = string.Empty;
            string keyValue = string.Empty;

            keyName = @"SOFTWARE\Lorvolin\ASM970\Monitor\FisheyeControl";
            keyValue = "DisplayInterval";   // 表示更新間隔
            // レジストリ
            int dispInterval = regRead.getRegData(keyName, keyValue, 3000, 1000, 60000);

            ImageUpdateTimer = new System.Timers.Timer();
            ImageUpdateTimer.Interval = dispInterval;
            ImageUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(ImageUpdateTimer_Elapsed);
            // One-shot: Elapsed restarts the timer only after ImageUpdate returns 0, so ticks
            // never overlap and a failed request ends polling.
            ImageUpdateTimer.AutoReset = false;
            // Elapsed then runs on the form's thread, so it can use the control and the timer
            // without Invoke.
            ImageUpdateTimer.SynchronizingObject = this;    // 画像更新はGUIスレッドで行う
            ImageUpdateTimer.Start();

            // Attach drag and drop
            this.AttachDragMove(label1);
            this.AttachDragMove(label2);
            this.AttachDragMove(label3);
            this.AttachDragMove(label4);

            regRead = null;
        }

        /// <summary>
        /// 監視ウインドウクローズ時機能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FisheyeControlWF_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ImageUpdateTimer != null)
            {
                // Stopping and nulling the timer lets a tick already queued on the GUI thread see
                // null in Elapsed and return.
                ImageUpdateTimer.Stop();
                ImageUpdateTimer.Elapsed -= new System.Timers.ElapsedEventHandler(ImageUpdateTimer_Elapsed);
                ImageUpdateTimer = null;
            }
            // Sends PlayControl(1,1,0) and Close, but only if setPSAPI had succeeded.
            UserPsapi_Close();

            // クローズ通知
            if (ClosingFisheControl != null)
            {
                ClosingFisheControl(this, new EventArgs());
            }
        }

        /// <summary>
        /// エラー発生時処理：タイマー停止、エラー通知
        /// </summary>
        private void ErrorOccurredProcessing()
        {
            // Stops polling; Elapsed also skips its restart after a failed ImageUpdate, so the
            // timer stays off.
            if (ImageUpdateTimer != null && ImageUpdateTimer.Enabled == true)
            {
                // 画像更新タイマー止め
                this.ImageUpdateTimer.Enabled = false;
            }
            if (ErrorOccurred != null)
            {
                // Raised asynchronously, so the handler runs on the GUI thread after the current
                // call returns.
                this.BeginInvoke(ErrorOccurred);
            }
        }

        /// <summary>
        /// (機能)ImageUpdateTimer発動時処理
        /// </summary>
        private void ImageUpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs ea)
        {
            if (ImageUpdateTimer == null)
            {
                // クローズ前に発動した分
                return;
            }
            // Stopped during the request and started again afterwards, so each interval is counted
            // from the end of an update.
            ImageUpdateTimer.Stop();

            if (ImageUpdate() != 0)
            {
                return;
            }

            ImageUpdateTimer.Start();
        }

        /// <summary>
        /// (機能)画像更新実行
        /// </summary>
        private int ImageUpdate()
        {
            int ret = 0;

            try
            {
                if (ImageUpdateEnable == false)
                {
                    // 更新禁止中
                    return ret;
                }

                if (IsSetPSAPI)
                {
                    // Turns back on the refresh event that userPSAPI_OnImageRefresh switched off
                    // for the previous frame, so the new frame again leads to PlayControl.
                    userPSAPI.OnImageRefreshEnable = 1;
                    // 画像更新する
                    System.Diagnostics.Trace.WriteLine("[CALL][FisheyeControl] PlayLive(" + PSAPISettingInfo.DispCH.ToString() + ", 0)");
                    // A non-zero result stops the timer and is returned, which also keeps Elapsed
                    // from restarting it.
                    ret = userPSAPI.PlayLive(PSAPISettingInfo.DispCH, 0);
                    if (ret != 0)
                    {
                        System.Diagnostics.Trace.WriteLine("[ERROR]### FisheyeControl.ImageUpdate : PlayLive ret[" + ret.ToString() + "].");
                        ErrorOccurredProcessing();
                        return ret;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is only traced; ret is returned as it stood, which is 0 if
                // PlayLive itself threw, so polling continues.
                System.Diagnostics.Trace.WriteLine("[ERROR]### ImageUpdate : " + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// イベント受信時:OnImageRefresh
        /// </summary>
        private void RecvdOnImageRefreshEvent()
        {
            int ret = 0;
            try
            {
                if (userPSAPI != null)
                {
                    System.Diagnostics.Trace.WriteLine("[CALL][FisheyeControl] PlayControl(1,1,0)");
                    // The same PlayControl(1,1,0) that UserPsapi_Close sends before Close is
                    // issued after every received frame.
                    ret = userPSAPI.PlayControl(1, 1, 0);
                    if (ret != 0)
                    {
                        System.Diagnostics.Trace.WriteLine("[ERROR]### FisheyeControl.RecvdOnImageRefreshEvent : UserPsapi.PlayControl ret[" + ret.ToString() + "].");
                        ErrorOccurredProcessing();
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("[ERROR]### FisheyeControl.ImageUpdate : " + ex.ToString());
            }
        }

        /// <summary>
        /// 画像更新許可フラグ（呼出し側が制御する）
        /// </summary>
        public bool ImageUpdateEnable
        {
            get { return this._ImageUpdateEnable; }
            set { this._ImageUpdateEnable = value; }
        }

        /// <summary>
        /// PSAPI設定
        /// </summary>
        public int setPSAPI(PSAPISettings setInfo)
        {
            // Stored before resolving, so PSAPISettingInfo, including the DispCH used by PlayLive,
            // changes even when resolution fails.
            PSAPISettingInfo = setInfo;
            string sip = "";
            ClsResolveHostName ip = new ClsResolveHostName();
            bool ret = ip.ResolveHostName(setInfo.IPAddr, TIMER_RESOLVEHOST_VAL, ref sip);
            if (ret == false)
            {
                System.Diagnostics.Trace.WriteLine("[CALL][usrViewWpf] ResolveHostName: Error ret[" + ret.ToString() + "]");
                userPSAPI.IPAddr = "0.0.0.0";
                return -99;
            }

            System.Diagnostics.Trace.WriteLine("[CALL][usrViewWpf] ResolveHostName: Set IPAddr = [" + sip + "] (Host=" + setInfo.IPAddr + ")");

            userPSAPI.IPAddr = sip;  // IP address
            userPSAPI.DeviceType = setInfo.DeviceType;  //2: MPEG4 Type, 1: Non-MPEG4 Type
            userPSAPI.HttpPort = setInfo.HttpPort;      // Http port address
            userPSAPI.UserName = setInfo.UserName;      // User name
            userPSAPI.Password = setInfo.Password;      // User password
            userPSAPI.StreamFormat = setInfo.StreamFormat;  // 0: Primary stream, 1: Second stream
            userPSAPI.StreamNumber = setInfo.StreamNumber;  // The index starts from 1. If user needs primary during a second stream is setting ,it must invoke PlayControl(2, 2,0) before PlayVod and PlayLive
            userPSAPI.JPEGResolution = setInfo.JPEGResolution;
            userPSAPI.MPEG4Resolution = setInfo.MPEG4Resolution;
            userPSAPI.H264Resolution = setInfo.H264Resolution;
            userPSAPI.MulticastAutoConf = setInfo.MulticastAutoConf;
            // Some device do not support the stretch function. Set the PictureFtMode to 0 in this case.
            userPSAPI.PictureFitMode = 0;                   // Picture fits the window area of the APS. 0: Auto stretch, 1: No stretch
            // Must be set before the form loads, because Load checks it only once, through
            // UserPsapi_Open.
            IsSetPSAPI = true;
            return 0;
        }

        /// <summary>
        /// PSAPI設定情報
        /// </summary>
        public PSAPISettings PSAPISettingInfo
        {
            get { return this._PSAPISettingInfo; }
            set { this._PSAPISettingInfo = value; }
        }

        /// <summary>
        /// イベント:画像更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        void userPSAPI_OnImageRefresh(object sender, ASM970.Lib.ipropsapi.NONEArgs data)
        {
            System.Diagnostics.Trace.WriteLine("[EVENT][FisheyControl] userPSAPI_OnImageRefresh");
            // Switched off at once so that further frames do not queue more PlayControl calls;
            // ImageUpdate switches it back on before the next PlayLive.
            userPSAPI.OnImageRefreshEnable = 0;     //画像更新通知停止
            // GUIスレッドで処理
            this.BeginInvoke(new Action(RecvdOnImageRefreshEvent));
        }

        /// <summary>
        /// イベント:エラー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void userPSAPI_OnError(object sender, ASM970.Lib.ipropsapi.OnErrorArgs e)
        {
            // Control errors are only traced here; they neither stop the timer nor raise
            // ErrorOccurred.
            System.Diagnostics.Trace.WriteLine("[EVENT][FisheyControl] userPSAPI_OnError" + "  " + e.errorCode + " : " + e.description);
        }

        /// <summary>
        /// Open
        /// </summary>
        private int UserPsapi_Open()
        {
            // -1 means not configured; otherwise this is the control's Open result, where only
            // negative values count as failure.
            int ret = -1;
            if (IsSetPSAPI)
            {
                ret = userPSAPI.Open();
                if (ret < 0)
                {
                    System.Diagnostics.Trace.WriteLine("[ERROR]### FisheyeControl.UserPsapi_Open : UserPsapi.Open ret[" + ret.ToString() + "].");
                    ErrorOccurredProcessing();
                }
            }
            return ret;
        }

        /// <summary>
        /// Close
        /// </summary>
        private int UserPsapi_Close()
        {
            int ret = -1;
            if (IsSetPSAPI)
            {
                ret = userPSAPI.PlayControl(1, 1, 0);
                userPSAPI.Close();
                // The PlayControl result is overwritten, so the method reports 0 whenever it ran.
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// ＩＯ:Label part for set cropping position.
        /// </summary>
        private void AttachDragMove(Label element)
        {
            // These locals are captured by the three handlers below, which gives each label its
            // own drag state.
            Point lastMousePosition = new Point();

            bool mouseCapture = false;

            Point dragStartPosition = new Point();

            element.MouseDown += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    mouseCapture = true;
                    // Screen coordinates, so the offsets stay correct while the label moves under
                    // the cursor.
                    lastMousePosition = Control.MousePosition;
                    dragStartPosition = element.Location;
                }
            };

            element.MouseMove += (sender, e) =>
            {
                if (!mouseCapture)
                {
                    return;
                }
                
                Point mousePosition = Control.MousePosition;
                int offsetX = mousePosition.X - lastMousePosition.X;
                int offsetY = mousePosition.Y - lastMousePosition.Y;

                // The label's centre after the move is what gets tested; a 36x36 label at (302,78)
                // moved by (5,0) is checked at (325,96).
                Point check = new Point(element.Left + offsetX, element.Top + offsetY);
                check.Offset(element.Width / 2, element.Height / 2);
                
                // A rejected move leaves lastMousePosition unchanged, so the next move is measured
                // from the last accepted position.
                if (isInsideFisheyeCircle(check) == false)
                {
                    return;
                }

                element.Location = new Point(element.Left + offsetX, element.Top + offsetY);
                lastMousePosition = mousePosition;

                
            };

            element.MouseUp += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (mouseCapture)
                    {
                        mouseCapture = false;
                        // Notifies only if a drag was in progress, not on every left-button
                        // release.
                        if (CropPosChange != null)
                        {
                            // 位置変更通知
                            CropPosChange(sender, new EventArgs());
                        }
                    }
                }
            };
        }

        /// <summary>
        /// 指定座標が魚眼画像の円内にあるか判定します。
        /// </summary>
        private bool isInsideFisheyeCircle(Point pos)
        {
            // Negative coordinates are rejected before the circle test.
            if (pos.X < 0)
            {
                return false;
            }

            if (pos.Y < 0)
            {
                return false;
            }

            double screenWidth = 0;
            double screenHeight = 0;

            //幅と高さの大きい方を基準とし、
            //4:3の画面に内接する円を判定範囲とします。
            if (userPSAPI.Width > userPSAPI.Height)
            {
                screenWidth = userPSAPI.Width;
            }
            else
            {
                screenWidth = userPSAPI.Height;
            }

            // The circle is inscribed in a 4:3 frame built on the larger side; a 640x480 control
            // gives width 640, height 480, radius 240 and centre (320,240).
            screenHeight = screenWidth * (3d / 4d);

            double r = screenHeight / 2;
            double cX = screenWidth / 2;
            double cY = screenHeight / 2;

            double dX = pos.X;
            double dY = pos.Y;

            // The comparison is strict, so the rim counts as outside; (320,0) gives a squared
            // distance of 57600, equal to r² of 57600, and is rejected.
            if (Math.Pow(cX - dX, 2) + Math.Pow(cY - dY, 2) < Math.Pow(r, 2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set fish eye drag point.
        /// </summary>
        public int SetCropPos(int ID, int xPos, int yPos, int ImageWidth, int ImageHeight)
        {
            int ret = -1;
            // Width, Height is always images width aspect 16:9.
            double Width = userPSAPI.Width;
            double Height = userPSAPI.Height;
            double mapX = 1;
            double mapY = 1;

            // Scales caller image pixels to control pixels; a zero or negative image size leaves
            // the factor at 1. A 1280-wide image on a 640-wide control maps x=1000 to 500.
            if (0 < ImageWidth)
                mapX = Width / ImageWidth;
            if (0 < ImageHeight)
                mapY = Height / ImageHeight;

            // The cast truncates toward zero.
            xPos = (int)(xPos * mapX);
            yPos = (int)(yPos * mapY);
            // IDs 1 to 4 pick a marker; any other ID returns -1 and moves nothing.
            switch (ID)
            {
                case 1:
                    this.Pos1.X = xPos;
                    this.Pos1.Y = yPos;
                    // The point is the marker's centre, so the label is placed half its size up
                    // and to the left.
                    PosToLabelPos(label1, Pos1);
                    ret = 0;
                    break;
                case 2:
                    this.Pos2.X = xPos;
                    this.Pos2.Y = yPos;
                    PosToLabelPos(label2, Pos2);
                    ret = 0;
                    break;
                case 3:
                    this.Pos3.X = xPos;
                    this.Pos3.Y = yPos;
                    PosToLabelPos(label3, Pos3);
                    ret = 0;
                    break;
                case 4:
                    this.Pos4.X = xPos;
                    this.Pos4.Y = yPos;
                    PosToLabelPos(label4, Pos4);
                    ret = 0;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Get fish eye drag point.
        /// </summary>
        public int GetCropPos(int ID, out int xPos, out int yPos, int ImageWidth, int ImageHeight)
        {
            // -1 for an unknown ID, -2 if an exception is thrown, 0 otherwise.
            int ret = -1;
            xPos = 0;
            yPos = 0;

            try
            {
                switch (ID)
                {
                    case 1:
                        // Reading the label also refreshes the stored point from where the user
                        // left the marker.
                        LabelPosToPos(label1, out Pos1);
                        xPos = Pos1.X;
                        yPos = Pos1.Y;
                        ret = 0;
                        break;
                    case 2:
                        LabelPosToPos(label2, out Pos2);
                        xPos = Pos2.X;
                        yPos = Pos2.Y;
                        ret = 0;
                        break;
                    case 3:
                        LabelPosToPos(label3, out Pos3);
                        xPos = Pos3.X;
                        yPos = Pos3.Y;
                        ret = 0;
                        break;
                    case 4:
                        LabelPosToPos(label4, out Pos4);
                        xPos = Pos4.X;
                        yPos = Pos4.Y;
                        ret = 0;
                        break;

                    default:
                        break;
                }

                #region convert to image crop point.
                // Width, Height is always images width aspect 16:9.
                double Width = userPSAPI.Width;
                double Height = userPSAPI.Height;
                double mapX = 1;
                double mapY = 1;

                if (0 < ImageWidth)
                    mapX = Width / ImageWidth;
                if (0 < ImageHeight)
                    mapY = Height / ImageHeight;

                // Divides by the factor SetCropPos multiplied by; 500 on a 640-wide control with a
                // 1280-wide image gives back 1000.
                double dwork1 = xPos / mapX;
                double dwork2 = yPos / mapY;

                // Rounds toward the image centre: values past the midpoint, found by integer
                // division, are floored and the rest are ceiled, so with a 1280-wide image 700.5
                // becomes 700 and 300.5 becomes 301.
                if ((ImageWidth / 2) < dwork1)
                    xPos = (int)(Math.Floor(dwork1));
                else
                    xPos = (int)(Math.Ceiling(dwork1));

                if ((ImageHeight / 2) < dwork2)
                    yPos = (int)(Math.Floor(dwork2));
                else
                    yPos = (int)(Math.Ceiling(dwork2));
                #endregion
            }
            catch (System.Exception excep)
            {
                System.Diagnostics.Trace.WriteLine("[ERROR]### GetCropPos : " + excep.ToString());
                ret = -2;
            }
            return ret;
        }

        /// <summary>
        /// Convert position from drag point to drag label.
        /// </summary>
        private int PosToLabelPos(Label element, Point pos)
        {
            // The half-size offset converts between the stored centre point and the label's
            // top-left Location; LabelPosToPos applies the reverse.
            int offsetX = element.Width / 2;
            int offsetY = element.Height / 2;
            pos.Offset(-offsetX, -offsetY);
            element.Location = pos;
            return 0;
        }

        /// <summary>
        /// Convert position from drag label to drag point.
        /// </summary>
        private int LabelPosToPos(Label element, out Point pos)
        {
            pos = new Point();
            int offsetX = element.Width / 2;
            int offsetY = element.Height / 2;
            pos = element.Location;
            pos.Offset(offsetX, offsetY);
            return 0;
        }

        /// <summary>
        /// Assigning this also updates marker visibility at once through LabelControlVisibleSwitch.
        /// </summary>
        public int FisheyeControlMode
        {
            get
            {
                return _FisheyeControlMode;
            }
            set
            {
                switch (value)
                {
                    case 1:
                    case 2:
                        _FisheyeControlMode = value;
                        break;
                    default:
                        // Unknown values fall back to mode 1 instead of throwing.
                        _FisheyeControlMode = 1;
                        break;
                }
                LabelControlVisibleSwitch(_FisheyeControlMode);
            }
        }

        private void LabelControlVisibleSwitch(int mode)
        {
            // Any mode other than 1 shows all four markers.
            if (mode == 1)
            {
                label1.Visible = true;

                label2.Visible = false;
                label3.Visible = false;
                label4.Visible = false;
            }
            else
            {
                label1.Visible = true;

                label2.Visible = true;
                label3.Visible = true;
                label4.Visible = true;
            }
        }
    }
}
