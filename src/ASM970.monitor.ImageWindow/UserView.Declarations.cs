/*
 * Declares the state of a partial WPF UserControl that also implements IDisposable: constants
 * bounding the face-tracking settings, DispatcherTimers each paired with a retry counter,
 * face-tracking collections, and many events raised to the control's owners. The only logic here
 * sits in property getters. IsFaceWorking depends only on whether a face-detect window object is
 * held, MaskShow ORs the per-mask visibility flags, and the standard-resolution properties return
 * fixed sizes. The using aliases at the top map callback names onto generic EventHandler types, so
 * several events share one argument type. The name Timer refers to the WPF DispatcherTimer through
 * an alias, while _timerFaceTrack is a Windows Forms timer.
 */
using ASM970.Lib.Common;//#526
using ASM970.Lib.EvApi;
using ASM970.monitor.ImageWindow.Properties;
using ASM970.monitor.InformationBar;
using ASM970.monitor.WriteLog;
using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.ResolveHost;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using CallBackUserViewPlayStatus = System.EventHandler<ASM970.Lib.ipropsapi.OnStatusArgs>;
using CallBackUserViewClicked = System.EventHandler<ASM970.Lib.ipropsapi.OnMouseArgs>;
using CallBackUserViewRButtonClicked = System.EventHandler<ASM970.Lib.ipropsapi.OnMouseArgs>;
using CallBackUserViewMouseWheel = System.EventHandler<ASM970.Lib.ipropsapi.OnMouseWArgs>;
using CallBackUserRecordStates = System.EventHandler<ASM970.Lib.ipropsapi.OnRecordStatusArg>;
using CallBackUserViewDblClicked = System.EventHandler<ASM970.Lib.ipropsapi.OnMouseArgs>;
using CallBAckUserViewDragZoom = System.EventHandler<ASM970.Lib.RemoteTransObject.ClsDragZoom>;
using CallBackUserViewImageRefresh = System.EventHandler<ASM970.Lib.ipropsapi.NONEArgs>;
using System.Windows.Forms;
using Timer = System.Windows.Threading.DispatcherTimer;
using System.Windows.Forms.Integration;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Net.NetworkInformation;
#pragma warning disable 1587

namespace ASM970.monitor.ImageWindow
{
    #region delegate
    /// <summary>
    /// Play status reaches handlers as a raw string rather than an EventArgs subtype.
    /// </summary>
    public delegate void OnPlayStatus(object sender, string e);
    /// <summary>
    /// Handlers receive a single flag and nothing else.
    /// </summary>
    public delegate void FaceUserController(bool bEnabled);
    #endregion

    public partial class UserView : System.Windows.Controls.UserControl, IDisposable
    {
        #region 定数定義
        private const int TIMER_INTERVAL = 1000;

        public const int DeviceType_ASR500 = 500;
        private const int ERROR_SUCCESS = 0;

        private const int TIMER_RESOLVEHOST_VAL = 5000;
        /// <summary>
        /// The face select frame number runs from 1 to 15, and the default of 8 lies inside that
        /// range.
        /// </summary>
        private const int MIN_SELECT_FRAME_NUMBER = 1;
        private const int MAX_SELECT_FRAME_NUMBER = 15;
        private const int DEFAULT_SELECT_FRAME_NUMBER = 8;

        /// <summary>
        /// The face track interval runs from 200 to 1000, and its default equals the minimum.
        /// </summary>
        private const int MIN_FACE_TRACK_INTERVAL = 200;
        private const int MAX_FACE_TRACK_INTERVAL = 1000;
        private const int DEFAULT_FACE_TRACK_INTERVAL = 200;

        /// <summary>
        /// The face track duration has a lower bound but no upper bound, and its default of 5000 is
        /// five times the minimum.
        /// </summary>
        private const int MIN_FACE_TRACK_DURATION = 1000;
        private const int DEFAULT_FACE_TRACK_DURATION = 5000;

        /// <summary>
        /// The threshold's minimum and default are both zero, and no upper bound is declared.
        /// </summary>
        private const int MIN_FACE_IMAGE_THRESHOLD = 0;
        private const int DEFAULT_FACE_IMAGE_THRESHOLD = 0;

        private const int MIN_TIMER_INTERVAL = 10;

        private const int MCT_MAX_DETECT_NUM = 256;//デコーダのリソース
        #region 顔認証仕様枠
        private const int FACE_DETECT_BORDER = 0x800000;
        private const int SelectAreaColor = 0x007cff;

        private const int RETRYTIMER_INTERVAL = 1000;
        private const string ModelStr_Fisheye4Stream = "Fisheye:4 Stream";
        private const string ModelStr_4KCropping = "4K:Cropping";

        private bool _SettingDisp = false;
        private bool _SettingBlackDisp = false;		//#599
        private int _CH = 0;
        private bool _Connect = false;     //#110
        private string m_RecoderTime;
        #endregion
        #endregion

        #region メンバ変数
        private WriteLog.ClsOutputLog lOutLog;
        private System.ComponentModel.BackgroundWorker bgw;
        private UserEvAPI userEvAPI;
        /// <summary>
        /// Initialized when the object is constructed, so ViewPSAPISet returns a usable object
        /// until a caller assigns a different one, null included, through the setter.
        /// </summary>
        private ClsPSAPISetting l_ViewPSAPISet = new ClsPSAPISetting();
        //#424 RetryPLAY用
        private DispatcherTimer playtimer;
        private DispatcherTimer playConfirmTimer;
        private int TimeZonePSAPI=9;   //#184
        /// <summary>
        /// The TextInfo, ScreenID, CameraTitle and MaskHidden timers each have a matching retry
        /// counter declared below, and the counters start at zero.
        /// </summary>
        private Timer TextInfoOSDTimer;
        private Timer ScreenIDOSDTimer;
        private Timer CameraTitleOSDTimer;
        private Timer MaskHiddenTimer;
        private int nTextInfoRetryCount;
        private int nScreenIDRetryCount;
        private int nCameraTitleRetryCount;
        private int nMaskHiddenRetryCount;
        /// <summary>
        /// Declared with the Timer alias, so this is a DispatcherTimer like the OSD timers.
        /// </summary>
        private Timer RetrySetPSAITimer;
        private short PushedMouseButton;       //((h) 2011.10.19 上下左右ボタンのマウスハンドリング
        private bool Box1IsVisible;         //((h) 2011.10.19 上下左右ボタンのマウスハンドリング

        /// <summary>
        /// Mask geometry and mask visibility are held separately, and the visibility dictionary is
        /// keyed by an int. MaskShow reads only the dictionary.
        /// </summary>
        private List<MaskingData> MaskData;
        private Dictionary<int, bool> MaskVisible;

        private Position mAspectRate;

        /// <summary>
        /// Public and initialized empty, so callers can add entries without creating the list
        /// first.
        /// </summary>
        public List<string> IproForDragzoom = new List<string>();

        /// <summary>
        /// Button-down, double-click and the saved mouse arguments hold mouse state kept between
        /// mouse events.
        /// </summary>
        private bool blnMouseBottunDown;
        private bool isDoubleClick;
        private int doubleClickTime;
        private ASM970.Lib.ipropsapi.OnMouseArgs eTemp;

        private string _strHostName;
        /// <summary>
        /// Public with no initializer, so it stays null until assigned.
        /// </summary>
        public DataTable nowASR500CamID;


        private int monitorWindowNumber;

        #region Face tracking

        private int _faceSelectFrameNumber;
        private int _faceTrackInterval;
        private int _faceTrackDuration;
        private int _faceImageThreshold;

        private CMultiCameraTrackingAsm _multiCameraTracking;
        private Collection<DetectResultAsm> _colDetectResult;
        private Collection<int> _colShapeNumber;
        /// <summary>
        /// Kept apart from _colDetectResult, and marked as used for UI operation.
        /// </summary>
        private Collection<DetectResultAsm> _colTrackResult; // UI operation
        /// <summary>
        /// A Windows Forms timer, unlike the DispatcherTimers above, so its Tick runs on a WinForms
        /// message loop.
        /// </summary>
        private System.Windows.Forms.Timer _timerFaceTrack;
        private Stopwatch _stopWatch;
        private FaceDetectWindow _faceDetectWindow;
        private bool _isFace;
        private bool _isFaceReg;
        private int _faceSearchMode;
        private ThumbnailListWindow m_frmTlw;

        public event EventHandler FaceTrackingEndEvent;
        public event UCSetFaceImageCallDelegate FaceThumbOperateEventHandler; //#631
        private System.Drawing.Point m_posFaceSelect;
        private bool _isFisheye;
        #endregion
        #endregion

        #region Property
        /// <summary>
        /// Decided only by whether _faceDetectWindow is non-null, not by the tracking timer or the
        /// stopwatch. It turns true once a window reference is stored and false once the field is
        /// set back to null.
        /// </summary>
        public bool IsFaceWorking
        {
            get
            {
                if (_faceDetectWindow != null)
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsFaceKnowWho { get; set; }
        
        #endregion

        #region コールバックハンドラ
        public event CallBackUserViewPlayStatus MyUserViewPlayStatus;

        #region #932
        public event MyRecvHandler MyOnError;
        #endregion

        /// <summary>
        /// MyUserViewClicked, MyUserViewRButtonClicked and MyUserDblClicked all carry OnMouseArgs
        /// through their aliases, so a handler can tell them apart only by which event it
        /// subscribed to.
        /// </summary>
        public event CallBackUserViewClicked MyUserViewClicked;
        public event CallBackUserViewRButtonClicked MyUserViewRButtonClicked;
        public event EventHandler<RoutedEventArgs> OnInforBarClick;
        public event EventHandler OnStopLive;	//LiveStopでStopボタンを反応させるため
        public event CallBackUserRecordStates MyUserRecordStates;

        public event MyPlayStatusConfirmHandler MyPlayStatusConfirm;//#424用(イベントハンドラ)
        public event CallBackUserViewDblClicked MyUserDblClicked;
        public event CallBackUserViewMouseWheel MyUserViewMouseWheel;

        public event CallBAckUserViewDragZoom MyDragZoom;

        public event MyPopupMenuHandler MyPopupMenu;
        /// <summary>
        /// Carries the standard RunWorkerCompletedEventArgs, which matches the BackgroundWorker
        /// held in bgw.
        /// </summary>
        public event RunWorkerCompletedEventHandler BgwCompleted;
        public event CallBackUserViewImageRefresh MyUserViewImageRefresh;	
        #endregion

        #region 公開プロパティ
        /// <summary>
        /// Forwards BackgroundWorker.IsBusy and dereferences bgw directly, so bgw must be assigned
        /// before this property is read.
        /// </summary>
        public bool bgwIsBusy
        {
            get { return this.bgw.IsBusy; }
        }

        #region Title and info-bar
        public string strTitle { get; set; }
        public string strScreenID { get; set; }
        public string strCamTitle { get; set; }
        public int osdFontSize { get; set; }
        #endregion
        #region 各種解像度等設定
        /// <summary>
        /// The setter replaces the whole settings object rather than copying fields into the
        /// existing one.
        /// </summary>
        public ClsPSAPISetting ViewPSAPISet
        {
            get
            {
                return l_ViewPSAPISet;
            }
            set
            {
                l_ViewPSAPISet = value;
            }
        }
        public int m_DayFormat { get; set; }
        public int m_TimeFormat { get; set; }
        #endregion



        public string m_CaltureName { get; set; }

        public int viewNum { get; set; }
        public string SpecialPlayTime { get; set; }

        public bool SyncConnect { get; set; }

        /// <summary>
        /// NowSetting
        /// </summary>
        public bool NowSetting { get; set; }    //#192

        #region #481

        /// <summary>
        /// 通信開始時の設定を保存する
        /// </summary>
        public clsMultiCastAutoStart m_MultiCastAutoStart { get; set; }
        #endregion

        #region issue2029
        public string Model { get; set; }

        public Dictionary<string, string> AudioRecep { get; set; }
        public Dictionary<string, string> AudioTrans { get; set; }
        #endregion
        
        #region #700 Privacy mask
        /// <summary>
        /// Privacy mask area
        /// </summary>
        public List<ClsPrivacyMask> PrivacyMaskInView { get; set; }

        #region Const
        /// <summary>
        /// With StdResX at 640, the normal height of 480 gives 640/480 = 4:3 and the wide height of
        /// 360 gives 640/360 = 16:9. Only the heights are public.
        /// </summary>
        private static int StdResX
        {
            get { return 640; }
        }
        public static int StdResYNormal
        {
            get { return 480; }
        }
        public static int StdResYWide
        {
            get { return 360; }
        }
        #endregion
        #region Property
        /// <summary>
        /// ORs the visibility flags and returns on the first true. An empty dictionary returns
        /// false. For {1: false, 2: true} it returns true at the second entry. MaskVisible is read
        /// without a null check, so it must be assigned first.
        /// </summary>
        public bool MaskShow
        {
            get
            {
                bool bRslt = false;
                foreach (var bShow in MaskVisible.Values)
                {
                    bRslt = bRslt || bShow;
                    if (bRslt) return bRslt;
                }
                return bRslt;
            }
        }
        #endregion
        #endregion

        #region 公開フィールド
        /// <summary>
        /// Starts in the stop mode, but it is stored as a plain int, so any value can be assigned
        /// without enum checking.
        /// </summary>
        public int INetMode { get; set; } = (int)SocketClasses.INET_MODE.INET_MODE_STOP;
        /// <summary>
        /// Starts at HLS_STREAM_NONE and is stored as an int like INetMode.
        /// </summary>
        public int HlsState { get; set; } = (int)UserEvAPI.USREV_HLSSTATUS.HLS_STREAM_NONE;

        public bool blackPicture { get; set; }   //#474 For ASR500

        #endregion
        #endregion

        private bool m_blnStartFace;
        private int _DeviceType;
        #region #846, #673

        private int _SelectState;
        #endregion

        #region Dummy Button
        public event EventHandler<EventArgs> MyDummyButtonClicked;
        #endregion

        #region (t)(g) 再生確認
        public event EventHandler<PlayControlArgs> MyUserViewRetryPlayWindow;
        public event EventHandler<EventArgs> MyPlayerElementStatus;
        #endregion

        #region (t)(g) CreateBitmapSourceの呼出し方
        public event EventHandler<EventArgs> MyCreateBMS;
        #endregion
        #region #522 通信状態表示
        public event EventHandler<EventArgsString> MyUpdateDataCom;
        #endregion
        #region #981

        public event EventHandler<EventArgs> MyUpdateViewStatus;
        #endregion
        #region #1027

        public event EventHandler<EventArgs> MyUpdateReConnect;
        #endregion


        #region ASR500表示用

        #region 確認用ConnectionID
        /// <summary>
        /// A public field rather than a property, so owners write it directly and no change
        /// notification follows.
        /// </summary>
        public bool ASR500MulitLiveMonitorInfoRegisterd;

        #endregion    
        #endregion
        #region #1050

        public event EventHandler<EventArgs> MyImageRelaese;
        #endregion
        #region #1088 Select-area

        #region Visibility of frame for sync monitor selection area
        /// <summary>
        /// Visibility of frame for sync monitor selection area
        /// </summary>
        private bool _QuadPTZSelectAreaVisible;
        #endregion
        #region Timer for update select-area frame
        /// <summary>
        /// Paired with SelectAreaFrameDispUpdateRetryCount in the same way as the OSD timers above.
        /// </summary>
        private DispatcherTimer SelectAreaFrameDispUpdateTimer;
        private int SelectAreaFrameDispUpdateRetryCount;
        #endregion
        #region Installation method type
        #region Enum
        #endregion
        #region Property
        /// <summary>
        /// Installation method
        /// </summary>
        private InstallationMethodType _InstallationMethod;

        #endregion
        #endregion
        #endregion

        #region 画面要素
        /// <summary>
        /// Fields for named visual elements, with internal access. UsrView has the type of this
        /// control itself.
        /// </summary>
        internal UserView UsrView;
        internal System.Windows.Controls.Border viewBorder;
        internal System.Windows.Controls.Border AlarmBorder;
        internal System.Windows.Controls.Button Dummy_Button;
        internal System.Windows.Controls.Grid InformationBar;
        internal UserViewTitle UsrViewTitle;
        internal System.Windows.Controls.Grid ImageWindow;
        /// <summary>
        /// Two WindowsFormsHost elements allow Windows Forms content to be placed inside this WPF
        /// control.
        /// </summary>
        internal WindowsFormsHost windowsFormsHost1;
        internal WindowsFormsHost windowsFormsHost2;
        #endregion
    }
}
