/*
 * Builds, wires and tears down the video players hosted inside this WPF user control, and passes
 * open, connect, close and record calls through to them. The constructor creates the logger, the
 * background worker and the dispatcher timers. setPSAPIInstance then places a main player in
 * windowsFormsHost1 and a second player (userEvAPI) in windowsFormsHost2, and attaches their
 * events. Open, Connect, Close and DisConnect choose one of the two players by DeviceType. Before
 * opening, they resolve the host name and check HlsState. Until setPSAPIInstance has run, both
 * hosts have no child, so Open and Connect return -1 and Close does nothing. Dispose stops the
 * timers, detaches every handler it knows of and disposes both players. A 100 ms timer tells a
 * single click from a double click by counting up to the system double-click time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

using System.Windows.Forms;
using System.Windows.Threading;
using System.Threading;

using ASM970.monitor.WriteLog;
using ASM970.Lib.WriteLog;

using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.ipropsapi;
using ASM970.Lib.EvApi;
using myPsapi = ASM970.Lib.ipropsapi.UserPsapi;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// UserView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : System.Windows.Controls.UserControl, IDisposable
    {
        //METIS Header addition------------->
        //Bug 12356 error from camera ?-2306?->
        List<Int32> ErrorList = new List<Int32>() { -2239, -2201, -2306, -2310, -2281, -2283, -1003,
                                                      -2238, -2289, -2240, -2307, -2255, -2735, -3644, -2715, -2309, -2733, -2355};
        List<Int32> AudioStateErrorList = new List<Int32>() { -2315, -2316, -2317, -2318 };
        //Bug12356 error from camera ?-2306?-<-
        //TestMode-------------------->
        List<string> inetModeSupportRec = new List<string>() { "WJ-ND400", "WJ-NV200", "WJ-HD716:NW Port", "WJ-HD616:NW Port", "WJ-HD716", "WJ-HD616" };
        List<string> uniMultiExceptModel = new List<string>() { "WV-SFN611L", "WV-SFN631L", "WV-SFV611L", "WV-SFV631L",
                                                                "WV-SFR611L", "WV-SFR631L", "WV-SPN611", "WV-SPN631",
                                                                "WV-SFN310", "WV-SFN311", "WV-SFV310", "WV-SFV311",
                                                                "WV-SFR310", "WV-SFR311", "H.264 4Stream Box/Dome" };
        //<---------------TestMode
        Position MouseDownPoint = new Position();
        /// <summary>
        /// Runs only while a click is waiting to be classified. Each 100 ms tick adds to
        /// doubleClickTime in doubleClickTimer_Tick, which stops the timer once the system
        /// double-click time is reached.
        /// </summary>
        DispatcherTimer doubleClickTimer = new DispatcherTimer();
        /// <summary>
        /// Set back to true at the end of every classification in doubleClickTimer_Tick, so the
        /// next press starts a new cycle.
        /// </summary>
        Boolean isFirstClick = true;
        /// <summary>
        /// Read once, in milliseconds, when the field is initialised, so a later change to the
        /// system setting is not picked up. For example, with 500 ms the fifth 100 ms tick makes
        /// doubleClickTime reach 500 and ends the wait.
        /// </summary>
        Int32 doubleClickInterval = System.Windows.Forms.SystemInformation.DoubleClickTime;//DoubleClickTime gets from Environment.
        /// <summary>
        /// Used by Open and Connect to turn the IPAddr host name into an address, with
        /// TIMER_RESOLVEHOST_VAL as its limit. Dispose drops the reference.
        /// </summary>
        private ASM970.Lib.ResolveHost.ClsResolveHostName libResolveHost = new ASM970.Lib.ResolveHost.ClsResolveHostName();
        //Bug12356 error from camera ?-2306?-<-
        public ASM970.Lib.EvApi.UserEvAPI.MonitorInfo ASR500MonitorInfo = new ASM970.Lib.EvApi.UserEvAPI.MonitorInfo();//ASR500Connected時のMonitor情報を保持しておくRegion
        public int ASR500PlayStatus = -1;
        //METIS Header addition<-------------

        Int32 _FisheyeImageMode = 12; //IW
        Int32 _JpegImageType = 1; //IW

        Int32 _QuadPTZSelectArea = -1; //UQuad

        /// <summary>
        /// Any exception thrown during setup is logged and swallowed rather than rethrown.
        /// monWinNum defaults to 0 and is used only to tag the log output.
        /// </summary>
        public UserView(Int32 monWinNum = 0)
        {
            try
            {
                monitorWindowNumber = monWinNum;
                // The logger is created first, so the catch block and every later step can write
                // entries tagged with the window number.
                lOutLog = new ClsOutputLog(monitorWindowNumber);

                // Loads the XAML part, which creates AlarmBorder and the two WindowsFormsHost
                // controls that the rest of the class reads.
                InitializeComponent();

                this.AlarmBorder.Visibility = System.Windows.Visibility.Hidden;

                // The worker's handlers are attached once here and detached again in Dispose
                // before the worker itself is disposed.
                bgw = new BackgroundWorker();
                bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
                bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);

                ViewPSAPISet = new ClsPSAPISetting();

                m_MultiCastAutoStart = new ASM970.Lib.RemoteTransObject.clsMultiCastAutoStart();

                // Each timer below only gets its interval and Tick handler here; none of them is
                // started by the constructor.
                playtimer = new DispatcherTimer();
                playtimer.Interval = TimeSpan.FromMilliseconds(TIMER_INTERVAL);
                playtimer.Tick += new System.EventHandler(playtimer_Tick);

                playConfirmTimer = new DispatcherTimer();
                playConfirmTimer.Interval = TimeSpan.FromMilliseconds(500);
                playConfirmTimer.Tick += new System.EventHandler(playConfirmTimer_Tick);

                TextInfoOSDTimer = new DispatcherTimer();
                TextInfoOSDTimer.Interval = TimeSpan.FromMilliseconds(500);
                TextInfoOSDTimer.Tick += new EventHandler(TextInfoOSDTimer_Tick);

                ScreenIDOSDTimer = new DispatcherTimer();
                ScreenIDOSDTimer.Interval = TimeSpan.FromMilliseconds(500);
                ScreenIDOSDTimer.Tick += new EventHandler(ScreenIDOSDTimer_Tick);

                CameraTitleOSDTimer = new DispatcherTimer();
                CameraTitleOSDTimer.Interval = TimeSpan.FromMilliseconds(500);
                CameraTitleOSDTimer.Tick += new EventHandler(CameraTitleOSDTimer_Tick);

                // setPSAPIInstance starts this timer from its catch block. The tick stops it and
                // calls setPSAPIInstance again, so a failing setup is retried every 500 ms until
                // it gets through without an exception.
                RetrySetPSAITimer = new DispatcherTimer();//Bug12356 error from camera ?-2306?-<-
                RetrySetPSAITimer.Interval = TimeSpan.FromMilliseconds(500);
                RetrySetPSAITimer.Tick += new System.EventHandler(RetrySetPSAITimer_Tick);

                MaskHiddenTimer = new DispatcherTimer();
                MaskHiddenTimer.Interval = TimeSpan.FromMilliseconds(500);
                MaskHiddenTimer.Tick += new EventHandler(MaskHiddenTimer_Tick);

                // Both flags start cleared.
                SyncConnect = false;
                NowSetting = false;

                // The mask list and the visibility map start empty rather than null.
                MaskData = new List<MaskingData>();
                MaskVisible = new Dictionary<int, bool>();

                mAspectRate = new Position();

                // The 100 ms here matches the fixed += 100 step in doubleClickTimer_Tick. If one
                // changes without the other, the elapsed time counted there stops matching real
                // time.
                doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                doubleClickTimer.Tick += new EventHandler(doubleClickTimer_Tick);

                // Milliseconds counted so far for the pending click, in steps of 100.
                doubleClickTime = 0;

                blackPicture = true;

                //TestMode--------------------->
                new PopupWindow();
                //<---------------TestMode

                IsFaceKnowWho = false;
            }
            catch (System.Exception Excep)
            {
                lOutLog.OutputLog("[ERROR]UserView message[" + Excep.Message + "] stackTrace[" + Excep.StackTrace + "]", LogLevel.ERROR);
            }
        }

        /// <summary>
        /// Creates, or on a retry recreates, both players and sets their options. It must run on
        /// the UI thread, which is why RetrySetPSAITimer_Tick marshals its call. It must also run
        /// before Open or Connect, because both of those do nothing while the host children are
        /// null. Any exception is logged and schedules another attempt.
        /// </summary>
        public void setPSAPIInstance()
        {
            try
            {
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " setPSAPIInstance", LogLevel.INFORM);

                // Only used to read DigitalZoomMode further down.
                ClsRegAccess regAccess = new ClsRegAccess();

                //  再試行時は前回の映像を破棄
                if (windowsFormsHost1.Child != null)
                {
                    // On a repeated call the previous player is disposed before the new one
                    // replaces it.
                    windowsFormsHost1.Child.Dispose();
                }
                // Likewise, the previous second player is disposed before a new instance is
                // created below.
                if (userEvAPI != null)
                {
                    userEvAPI.Dispose();
                }

                //  メイン配信用の映像
                windowsFormsHost1.Child = new myPsapi();

                //  ASR500用の映像
                userEvAPI = new UserEvAPI();
                // The second player sits in its own host with the main host's margin, so both
                // cover the same area. It stays hidden until ASR500Visible(true) is called in
                // Open.
                windowsFormsHost2.Child = userEvAPI;
                windowsFormsHost2.Margin = windowsFormsHost1.Margin;
                windowsFormsHost2.Visibility = System.Windows.Visibility.Hidden;

                //PSAPI.OptについてはDLLのデフォルト設定および本クラス内の
                //MulticastAutoConf以降の設定値で固定とするため分離する
                this.MulticastAutoConf = 1;

                //[myPsapi controls]
                //# イベントを個別に無効化可能
                //#  0:無効 1:有効

                //OnErrorイベントを有効
                this.OnErrorEnable = 1;
                //OnPlayStatusイベントを有効
                this.OnPlayStatusEnable = 1;
                //MouseUpイベントを有効
                this.MouseUpEnable = 1;
                //MouseWheelイベントを有効
                this.MouseWheelEnable = 1;
                //MouseDownイベントを有効
                this.MouseDownEnable = 1;
                //MouseMoveイベントを有効
                this.MouseMoveEnable = 1;
                //DblClickイベントを有効
                this.DblClickEnable = 1;

                //HTTP Timeout[sec]
                this.HttpTimeout = 5;

                ((myPsapi)windowsFormsHost1.Child).MouseUp += new EventHandler<OnMouseArgs>(psapi_MouseUp);
                ((myPsapi)windowsFormsHost1.Child).OnError += new EventHandler<OnErrorArgs>(psapi_OnError);
                ((myPsapi)windowsFormsHost1.Child).OnPlayStatus += new EventHandler<OnStatusArgs>(UserView_OnPlayStatus);
                ((myPsapi)windowsFormsHost1.Child).OnRecordStatus += new EventHandler<OnRecordStatusArg>(UserView_OnRecordStatus);
                ((myPsapi)windowsFormsHost1.Child).MouseWheel += new EventHandler<OnMouseWArgs>(UserView_MouseWheel);
                ((myPsapi)windowsFormsHost1.Child).MouseDown += new EventHandler<OnMouseArgs>(UserView_MouseDown);
                ((myPsapi)windowsFormsHost1.Child).MouseMove += new EventHandler<OnMouseArgs>(UserView_MouseMove);
                ((myPsapi)windowsFormsHost1.Child).DblClick += new EventHandler<OnMouseArgs>(UserView_DblClick);
                //20130322 issue#39[IV+SV] 画像取得がとられてしまう S
                ((myPsapi)windowsFormsHost1.Child).OnImageRefresh += new EventHandler<NONEArgs>(UserView_OnImageRefresh);

                // The second player's events go to their own ASR500_ handlers. No mouse-move
                // handler is attached to it, unlike the main player.
                userEvAPI.evMouseUp += new EventHandler<MouseArgs>(ASR500_MouseUp);
                userEvAPI.evError += new EventHandler<ErrorArgs>(ASR500_OnError);
                userEvAPI.evPSAPIPlayStatus += new EventHandler<PSAPIPlayStatusArgs>(ASR500_OnPlayStatus);
                userEvAPI.evRecordStatus += new EventHandler<RecordStatus>(ASR500_OnRecordStatus);
                userEvAPI.evMouseWheel += new EventHandler<MouseArgs>(ASR500_MouseWheel);
                userEvAPI.evMouseDown += new EventHandler<MouseArgs>(ASR500_MouseDown);
                userEvAPI.evMouseDblclick += new EventHandler<MouseArgs>(ASR500_DblClick);

                userEvAPI.GapClearImage = 1;

                // Only view number 0 gets AudioRcvEnable and AudioRcvMute set to 1; every other
                // view gets 0 for both.
                if (viewNum == 0)
                {
                    this.AudioRcvEnable = 1;
                    this.AudioRcvMute = 1;
                }
                else
                {
                    this.AudioRcvEnable = 0;
                    this.AudioRcvMute = 0;
                }

                //デジタルズームModeをレジストリから取得
                DigitalZoomMode = regAccess.getRegData(@"SOFTWARE\Lorvolin\ASM970\Monitor", "DigitalZoomMode", 0, 0, 1);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " DigitalZoomMode:[" + DigitalZoomMode + "]", LogLevel.INFORM);

                this.ResourceReductionMode = 1;

                // Drops the registry reader once DigitalZoomMode has been read.
                regAccess = null;
            }
            catch (System.Exception excep)
            {
                lOutLog.OutputLog("[ERROR]UserView setPSAPIInstance ExceptionMessage[" + excep.Message + "] stackTrace[" + excep.StackTrace + "]", LogLevel.ERROR);

                // Any exception above leads here, and another full attempt follows 500 ms later
                // through RetrySetPSAITimer_Tick. Steps already done by the failed attempt are
                // undone by that next call, which disposes the existing children before creating
                // new ones.
                RetrySetPSAITimer.Start();//Bug12356 error from camera ?-2306?-<-

            }
        }

        ///////////////////////////////////////////////////////////
        //# イベント　＃＃＃

        void doubleClickTimer_Tick(object sender, EventArgs e)
        {
            lOutLog.OutputLog("[EVENT][BeforedoubleClickTime]" + doubleClickTime.ToString(), LogLevel.ERROR);
            // Each tick adds 100 ms to the pending click's time. Nothing is decided until the
            // total reaches doubleClickInterval, so a second click has until then to set
            // isDoubleClick.
            this.doubleClickTime += 100;

            lOutLog.OutputLog("[doubleClickTime]" + doubleClickTime.ToString(), LogLevel.ERROR);
            lOutLog.OutputLog("[doubleClickInterval]" + doubleClickInterval.ToString(), LogLevel.ERROR);

            // Once the wait is over, the click counts as single when isDoubleClick is still false.
            // Only when PushedMouseButton is 1 does a single click act: it raises
            // MyUserViewClicked if box 1 is hidden, or otherwise hides the box and raises
            // MyDragZoom.
            if (doubleClickTime >= this.doubleClickInterval)
            {
                doubleClickTimer.Stop();
                if (!isDoubleClick)
                {
                    lOutLog.OutputLog("!!!!!!!!!!!!!!!!!!SingleClick!!!!!!!!!!!!!!!!", LogLevel.ERROR);
                    if (PushedMouseButton == 1)
                    {
                        if (!Box1IsVisible)
                        {
                            if (MyUserViewClicked != null)
                            {
                                MyUserViewClicked(this, eTemp);
                            }
                        }
                        else
                        {
                            // Box1IsVisible is cleared only when BoxOperation returns 0. If hiding
                            // fails, the flag stays true and the next single click takes this
                            // branch again.
                            Int32 result = BoxOperation(1, (int)BOXOPERATION_BOXTYPE.HIDDEN, 0, 0, 0, 0, 0, 0);
                            if (result == 0)
                            {
                                Box1IsVisible = false;
                            }

                            // The position is taken from eTemp here, before eTemp is cleared
                            // below. Reversing the order would pass a null event to
                            // opeGetPositoion.
                            ClsDragZoom DragZoomPosition = opeGetPositoion(eTemp);
                            if (MyDragZoom != null)
                            {
                                MyDragZoom(this, DragZoomPosition);
                            }
                        }
                    }
                    // Clears the stored press state after a single click, so a stale button or
                    // point cannot affect the next press.
                    this.PushedMouseButton = 0;
                    MouseDownPoint.PosX = 0;
                    MouseDownPoint.PosY = 0;
                    blnMouseBottunDown = false;
                    eTemp = null;
                }
                else
                {
                    lOutLog.OutputLog("!!!!!!!!!!!!!!!!!!DoubleClick!!!!!!!!!!!!!!!!", LogLevel.ERROR);
                }

                // This reset runs for both single and double clicks, and sets the counter back to
                // 0 for the next cycle.
                isFirstClick = true;
                isDoubleClick = false;
                doubleClickTime = 0;
            }
        }
        #region [ASR500]
        //Bug12356 error from camera ?-2306?-<-
        //PSAPISet()連打対策Timer
        private void RetrySetPSAITimer_Tick(object sender, EventArgs e)
        {
            // Stopping first means each start of the timer gives exactly one attempt. If the
            // attempt fails again, its catch block starts the timer anew.
            RetrySetPSAITimer.Stop();

            //  issue23対応
            if (this.Dispatcher.CheckAccess(/*WPF thread*/))
            {
                setPSAPIInstance();
            }
            else
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    setPSAPIInstance();
                }));
            }
        }
        #endregion

        #region[IDisposable メンバ]
        /// <summary>
        /// Does work only when disposing is true. Timers are stopped before their handlers are
        /// removed. Removing a handler by passing a new delegate works because delegates compare
        /// equal when target and method match. Fields are set to null after cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (TextInfoOSDTimer.IsEnabled)
                {
                    TextInfoOSDTimer.Stop();
                }

                if (ScreenIDOSDTimer.IsEnabled)
                {
                    ScreenIDOSDTimer.Stop();
                }

                if (CameraTitleOSDTimer.IsEnabled)
                {
                    CameraTitleOSDTimer.Stop();
                }

                if (MaskHiddenTimer.IsEnabled)
                {
                    MaskHiddenTimer.Stop();
                }

                TextInfoOSDTimer.Tick -= new EventHandler(TextInfoOSDTimer_Tick);
                TextInfoOSDTimer = null;

                ScreenIDOSDTimer.Tick -= new EventHandler(ScreenIDOSDTimer_Tick);
                ScreenIDOSDTimer = null;

                CameraTitleOSDTimer.Tick -= new EventHandler(CameraTitleOSDTimer_Tick);
                CameraTitleOSDTimer = null;

                MaskHiddenTimer.Tick -= new EventHandler(MaskHiddenTimer_Tick);
                MaskHiddenTimer = null;

                bgw.DoWork -= new DoWorkEventHandler(bgw_DoWork);
                bgw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
                // The worker is disposed only after its two handlers have been detached.
                bgw.Dispose();
                bgw = null;

                if (playConfirmTimer.IsEnabled)
                {
                    playConfirmTimer.Stop();
                }

                playConfirmTimer.Tick -= new System.EventHandler(playConfirmTimer_Tick);
                playConfirmTimer = null;

                // Stop is called without an IsEnabled check; stopping an already stopped
                // DispatcherTimer has no effect.
                playtimer.Stop();
                playtimer.Tick -= new System.EventHandler(playtimer_Tick);
                playtimer = null;

                // This timer is only stopped; its Tick handler and the field itself are left in
                // place.
                doubleClickTimer.Stop();

                //Bug12356 error from camera ?-2306?-<-
                if (RetrySetPSAITimer.IsEnabled)
                {
                    RetrySetPSAITimer.Stop();
                }

                RetrySetPSAITimer.Tick -= new System.EventHandler(RetrySetPSAITimer_Tick);
                RetrySetPSAITimer = null;
                //<-Bug12356 error from camera ?-2306?-

                if (libResolveHost != null)//Bug12356 error from camera ?-2306?-<-
                {
                    libResolveHost = null;
                }

                if (lOutLog != null)//バグ:#13681Options値の変更適用抜け general monitor window クローン先未設定時
                {
                    lOutLog = null;
                }
                // Detaches each handler that setPSAPIInstance attached to the main player, then
                // disposes the player and clears the host. After that, the wrappers' null checks
                // turn Open into a -1 return and Close into a no-op.
                if (windowsFormsHost1.Child != null)
                {
                    ((myPsapi)windowsFormsHost1.Child).OnError -= new EventHandler<OnErrorArgs>(psapi_OnError);
                    ((myPsapi)windowsFormsHost1.Child).OnPlayStatus -= new EventHandler<OnStatusArgs>(UserView_OnPlayStatus);
                    ((myPsapi)windowsFormsHost1.Child).MouseUp -= new EventHandler<OnMouseArgs>(psapi_MouseUp);
                    ((myPsapi)windowsFormsHost1.Child).OnRecordStatus -= new EventHandler<OnRecordStatusArg>(UserView_OnRecordStatus);
                    ((myPsapi)windowsFormsHost1.Child).MouseWheel -= new EventHandler<OnMouseWArgs>(UserView_MouseWheel);
                    ((myPsapi)windowsFormsHost1.Child).DblClick -= new EventHandler<OnMouseArgs>(UserView_DblClick);
                    ((myPsapi)windowsFormsHost1.Child).MouseDown -= new EventHandler<OnMouseArgs>(UserView_MouseDown);
                    ((myPsapi)windowsFormsHost1.Child).MouseMove -= new EventHandler<OnMouseArgs>(UserView_MouseMove);
                    //20130322 issue#39[IV+SV] 画像取得がとられてしまう S
                    ((myPsapi)windowsFormsHost1.Child).OnImageRefresh -= new EventHandler<NONEArgs>(UserView_OnImageRefresh);
                    windowsFormsHost1.Child.Dispose();
                    windowsFormsHost1.Child = null;
                }

                // userEvAPI is the same object that setPSAPIInstance put into
                // windowsFormsHost2.Child, so its handlers are detached through that field before
                // the host child is cleared.
                if (windowsFormsHost2.Child != null)
                {
                    userEvAPI.evMouseUp -= new EventHandler<MouseArgs>(ASR500_MouseUp);
                    userEvAPI.evError -= new EventHandler<ErrorArgs>(ASR500_OnError);
                    userEvAPI.evPSAPIPlayStatus -= new EventHandler<PSAPIPlayStatusArgs>(ASR500_OnPlayStatus);
                    userEvAPI.evRecordStatus -= new EventHandler<RecordStatus>(ASR500_OnRecordStatus);
                    userEvAPI.evMouseWheel -= new EventHandler<MouseArgs>(ASR500_MouseWheel);
                    userEvAPI.evMouseDown -= new EventHandler<MouseArgs>(ASR500_MouseDown);
                    userEvAPI.evMouseDblclick -= new EventHandler<MouseArgs>(ASR500_DblClick);
                    userEvAPI.Dispose();
                    windowsFormsHost2.Child.Dispose();
                    windowsFormsHost2.Child = null;
                }
                // Unlike the timers created in the constructor, this one is null-checked because
                // it may never have been created.
                if (SelectAreaFrameDispUpdateTimer != null)
                {
                    if (SelectAreaFrameDispUpdateTimer.IsEnabled)
                    {
                        SelectAreaFrameDispUpdateTimer.Stop();
                    }

                    SelectAreaFrameDispUpdateTimer.Tick -= new EventHandler(SelectAreaFrameDispUpdateTimer_Tick);
                    SelectAreaFrameDispUpdateTimer = null;
                }
            }
        }
        #endregion

        #region[public メソッド]
        #region[PSAPI wrapper]

        /// <summary>
        /// Returns -1 when the chosen host has no child. It returns -99 when name resolution fails
        /// or HlsState is not 0, and otherwise returns the player's own Open result. Either way the
        /// resolved address is written to the player before the health check, so a refused open
        /// still leaves the new address in place.
        /// </summary>
        public Int32 Open()
        {
            Int32 ret = -1;

            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Open DeviceType:[" + DeviceType + "]", LogLevel.INFORM);

            if (DeviceType == DeviceType_ASR500)
            {
                if (windowsFormsHost2.Child != null)
                {
                    // The second player's surface is made visible before resolution and the health
                    // check, so it stays shown even when the open is refused afterwards.
                    ASR500Visible(true);
                    String IPAddress = "";

                    if (!libResolveHost.ResolveHostName(this.IPAddr, TIMER_RESOLVEHOST_VAL, ref IPAddress))
                    {
                        lOutLog.OutputLog("ASR500: usrViewWpf viewNum:" + this.viewNum + ",Open ResolveHostName: Error:" + ret.ToString(), LogLevel.INFORM);
                        userEvAPI.IPAddr = "0.0.0.0";
                        return -99;
                    }

                    userEvAPI.IPAddr = IPAddress;
                    lOutLog.OutputLog("ASR500: Open ResolveHostName: Set IPAddr:" + IPAddress + "Host:" + this.IPAddr, LogLevel.INFORM);

                    if (this.HlsState != 0)
                    {
                        lOutLog.OutputLog("### ASR500:[usrViewWpf]viewNum:" + this.viewNum + " Open ERROR: Health Check State NG ret:" + ret.ToString(), LogLevel.INFORM);
                        return -99;
                    }

                    // ret only takes the player's result here. Every earlier exit returns either
                    // the initial -1 or -99.
                    ret = userEvAPI.Open();

                    lOutLog.OutputLog("ASR500 Opened:" + viewNum + ", ViewNum:" + viewNum + ", Chnl:" + DispCH + ", Ret" + ret, LogLevel.INFORM);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    // Any other device type hides the second player's surface, so the main player
                    // underneath is the visible one.
                    ASR500Visible(false);

                    String IPAddress = "";

                    if (!libResolveHost.ResolveHostName(this.IPAddr, TIMER_RESOLVEHOST_VAL, ref IPAddress))
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Open ResolveHostName: Error ret[" + ret.ToString() + "]", LogLevel.INFORM);
                        ((myPsapi)windowsFormsHost1.Child).IPAddr = "0.0.0.0";
                        return -99;
                    }

                    ((myPsapi)windowsFormsHost1.Child).IPAddr = IPAddress;
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Open ResolveHostName: Set IPAddr = [" + IPAddress + "] (Host=" + this.IPAddr + ")", LogLevel.INFORM);

                    if (this.HlsState != 0)
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Open ERROR: Health Check State NG ret[" + ret.ToString() + "]", LogLevel.INFORM);
                        return -99;
                    }
                    ret = ((myPsapi)windowsFormsHost1.Child).Open();

                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Open ret[" + ret.ToString() + "]", LogLevel.INFORM);
                }
            }

            return ret;
        }

        /// <param name="uid"></param>
        /// <returns></returns>
        public Int32 Connect(Int32 uid)
        {
            Int32 ret = -1;

            if (DeviceType == DeviceType_ASR500)
            {
                lOutLog.OutputLog("### Connect: ASR500", LogLevel.INFORM);
                if (windowsFormsHost2.Child != null)
                {
                    String IPAddress = "";

                    if (!libResolveHost.ResolveHostName(this.IPAddr, TIMER_RESOLVEHOST_VAL, ref IPAddress))
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect ResolveHostName: Error ret[" + ret.ToString() + "]", LogLevel.INFORM);
                        userEvAPI.IPAddr = "0.0.0.0";
                        return -99;
                    }

                    userEvAPI.IPAddr = IPAddress;
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect ResolveHostName: Set IPAddr = [" + IPAddress + "] (Host=" + this.IPAddr + ")", LogLevel.INFORM);

                    if (this.HlsState != 0)
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect ERROR: Health Check State NG ret[" + ret.ToString() + "]", LogLevel.INFORM);
                        return -99;
                    }

                    // This 0 is always replaced by Open's result two lines below.
                    ret = 0;

                    //Annotation: Issue#49 Quadでクリックを連打、画面が止まらない時がある。
                    if (userEvAPI.IsOpened() == true)
                    {
                        // On this device type, Close also closes the main player if its UID is not
                        // -1, and hides the second player's surface. The Open call that follows
                        // shows the surface again.
                        Close(); //if open connection exist then close connection before reopen the new connection
                    }
                    ret = Open();

                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Open[" + uid + "] ret[" + ret.ToString() + "]", LogLevel.INFORM);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    String IPAddress = "";

                    if (!libResolveHost.ResolveHostName(this.IPAddr, TIMER_RESOLVEHOST_VAL, ref IPAddress))
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect ResolveHostName: Error ret[" + ret.ToString() + "]", LogLevel.INFORM);
                        ((myPsapi)windowsFormsHost1.Child).IPAddr = "0.0.0.0";
                        return -99;
                    }

                    ((myPsapi)windowsFormsHost1.Child).IPAddr = IPAddress;
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect ResolveHostName: Set IPAddr = [" + IPAddress + "] (Host=" + this.IPAddr + ")", LogLevel.INFORM);

                    if (this.HlsState != 0)
                    {
                        lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect ERROR: Health Check State NG ret[" + ret.ToString() + "]", LogLevel.INFORM);
                        return -99;
                    }

                    ret = ((myPsapi)windowsFormsHost1.Child).Connect(uid);

                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Connect uid:[" + uid + "] ret[" + ret.ToString() + "]", LogLevel.INFORM);
                }
            }

            return ret;
        }

        /// <summary>
        /// For the second device type, closes the main player only when its UID is not -1, then
        /// hides and closes the second player. Other device types close only the main player.
        /// </summary>
        public void Close()
        {
            if (DeviceType == DeviceType_ASR500)
            {
                if ((windowsFormsHost1.Child != null) && (((myPsapi)windowsFormsHost1.Child).UID != -1))
                {
                    ((myPsapi)windowsFormsHost1.Child).Close();

                    lOutLog.OutputLog("ASR500 Close viewNum:" + viewNum, LogLevel.INFORM);
                }
                if (windowsFormsHost2.Child != null)
                {
                    ASR500Visible(false);
                    userEvAPI.Close();

                    lOutLog.OutputLog("ASR500: Close viewNum:" + viewNum, LogLevel.INFORM);
                }
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    ((myPsapi)windowsFormsHost1.Child).Close();

                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " Close", LogLevel.INFORM);
                }
            }
        }

        public void DisConnect()
        {
            // The second player has no separate disconnect step here, so DisConnect on that device
            // type is the same as Close.
            if (DeviceType == DeviceType_ASR500)
            {
                Close();

                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:ASR500" + this.viewNum + " Close", LogLevel.INFORM);
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    ((myPsapi)windowsFormsHost1.Child).DisConnect();
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + this.viewNum + " DisConnect", LogLevel.INFORM);
                }
            }
        }
        #endregion
        #region[etc]

        /// <summary>
        /// Always goes to the main player, whatever DeviceType is. Returns -1 when no player has
        /// been created.
        /// </summary>
        public Int32 RecCtrl(Int32 channel, Int32 Command, Int32 mode)
        {
            Int32 ret = -1;

            if (windowsFormsHost1.Child != null)
            {
                ret = ((myPsapi)windowsFormsHost1.Child).RecCtrl(channel, Command, mode);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + " RecCtrl ret[" + ret.ToString() + "]", LogLevel.INFORM);
            }

            return ret;
        }

        #endregion

        ///<summary>
        ///ASR500Connect専用Channel情報取得処理
        ///</summary>
        public void updateASR500CamID(System.Data.DataTable dt)
        {
            // Replaces the stored table with a copy of dt, so later changes to the caller's table
            // do not reach nowASR500CamID. A null dt throws at the Copy call after the old table
            // has already been dropped.
            if (nowASR500CamID != null)
            {
                nowASR500CamID = null;
            }

            nowASR500CamID = dt.Copy();
        }
        #endregion
    }
}
