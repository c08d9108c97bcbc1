// Stand-in for the camera maker's decoder/viewer control ASM970.Lib.ipropsapi.UserPsapi (its SDK cannot be had here).
// A plain WinForms UserControl with only the members the library uses: it keeps every setting it is given,
// "opens" any address other than empty or 0.0.0.0 without connecting anywhere (no network connection is made),
// and its picture is its own surface (a dark background with the address, channel and frame time).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ASM970.Lib.ipropsapi
{
    public class UserPsapi : StandInPictureControl
    {
        private const int ImageW = 640;
        private const int ImageH = 480;

        private static int lastUid = -1;

        private int channel;
        private readonly Dictionary<int, string> titles = new Dictionary<int, string>();
        private readonly Dictionary<int, int[]> boxes = new Dictionary<int, int[]>();
        private readonly int[] fcropSize = { ImageW, ImageH, ImageW, ImageH };
        private readonly int[][] fcropPos = new int[5][];
        private readonly int[] fcropZoom = new int[5];

        public UserPsapi()
        {
            for (int id = 1; id <= 4; id++)
            {
                fcropPos[id] = new[] { ImageW / 2, ImageH / 2, ImageW, ImageH };
                fcropZoom[id] = 10;
            }
        }

        #region Settings

        public string IPAddr { get; set; } = string.Empty;
        public int HttpPort { get; set; } = 80;
        public int HttpTimeout { get; set; } = 10;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public int DeviceType { get; set; }
        public int UID { get; private set; } = -1;
        public int FtpPort { get; set; } = 21;
        public int MPEG4Port { get; set; }
        public int H264Port { get; set; }
        public string MulticastAddr { get; set; } = string.Empty;
        public int MulticastAutoConf { get; set; }
        public int MPEG4Resolution { get; set; } = ImageW;
        public int H264Resolution { get; set; } = ImageW;
        public int JPEGResolution { get; set; } = ImageW;
        public int StreamFormat { get; set; }
        public int StreamNumber { get; set; } = 1;
        public int InternetMode { get; set; }
        public int FastPlayMode { get; set; }
        public int TransIntervalMode { get; set; }
        public int DecBufferNum { get; set; }
        public int TransFrameRate { get; set; }
        public int DigitalZoom { get; set; } = 10;
        public int DigitalZoomMode { get; set; }
        public int SkipRecordGap { get; set; }
        public string MultiScreenChannel { get; set; } = string.Empty;
        public int DecResolutionMode { get; set; }
        public int PictureFitMode { get; set; }
        public int H264DecType { get; set; }
        public int DispMode { get; set; }
        public int H264ColorRangeMode { get; set; }
        public int ResourceReductionMode { get; set; }
        public int DevMaxChannel { get; set; }
        public int FCropStyle { get; set; }
        public int AudioRcvEnable { get; set; }
        public int AudioRcvVolume { get; set; }
        public int AudioRcvMute { get; set; }
        public int AudioSendVolume { get; set; }
        public int AudioSendMute { get; set; }
        public int OnErrorEnable { get; set; }
        public int OnPlayStatusEnable { get; set; }
        public int OnRecordStatusEnable { get; set; }
        public int OnImageRefreshEnable { get; set; }
        public int OnFtpStatusCBEnable { get; set; }
        public int MouseUpEnable { get; set; }
        public int MouseDownEnable { get; set; }
        public int MouseWheelEnable { get; set; }
        public int MouseMoveEnable { get; set; }
        public int DblClickEnable { get; set; }

        #endregion

        #region State read back

        // Live shows the current moment, in UTC but for DeviceType 0 (local); playback shows the time it was sent to.
        public string GetFrameTime
        {
            get { return ShownFrameTime(DeviceType == 0 ? DateTime.Now : DateTime.UtcNow); }
        }

        public int GetPlayStatus { get; private set; }
        public int GetPlaySpeed { get; private set; }

        // The picture fills the client area, so there is nothing to fetch.
        public int GetPicturePosition
        {
            get { return 0; }
        }

        public int GetImageResolution
        {
            get { return JPEGResolution; }
        }

        public int GetDevCurrentInfo
        {
            get { return IsOpen ? 0 : (int)API_ERROR.API_ERROR_Not_Open; }
        }

        // "minutes from UTC,DST" of the device.
        public string GetDevTimeZone
        {
            get { return "0,0"; }
        }

        public int ImageResolutionWidth
        {
            get { return JPEGResolution; }
        }

        public int ImageResolutionHeight
        {
            get { return JPEGResolution * 3 / 4; }
        }

        public int PicturePosTopX
        {
            get { return 0; }
        }

        public int PicturePosTopY
        {
            get { return 0; }
        }

        public int PicturePosBottomX
        {
            get { return ClientSize.Width; }
        }

        public int PicturePosBottomY
        {
            get { return ClientSize.Height; }
        }

        public int FCropSizeCropW { get; private set; }
        public int FCropSizeCropH { get; private set; }
        public int FCropSizeImageW { get; private set; }
        public int FCropSizeImageH { get; private set; }
        public int FCropPosX { get; private set; }
        public int FCropPosY { get; private set; }
        public int FCropPosImageW { get; private set; }
        public int FCropPosImageH { get; private set; }
        public int FCropZoomValue { get; private set; }

        private bool IsOpen
        {
            get { return UID >= 0; }
        }

        #endregion

        #region Events

        public event EventHandler<OnErrorArgs> OnError;
        public event EventHandler<OnStatusArgs> OnPlayStatus;
        public event EventHandler<OnRecordStatusArg> OnRecordStatus;
        public event EventHandler<NONEArgs> OnImageRefresh;
        public event EventHandler<OnMouseArgs> DblClick;
        public new event EventHandler<OnMouseArgs> MouseUp;
        public new event EventHandler<OnMouseArgs> MouseDown;
        public new event EventHandler<OnMouseArgs> MouseMove;
        public new event EventHandler<OnMouseWArgs> MouseWheel;

        #endregion

        #region Connection

        public int Open()
        {
            if (string.IsNullOrEmpty(IPAddr) || IPAddr == "0.0.0.0")
            {
                int error = (int)API_ERROR.API_ERROR_ParameterInvalid;
                if (OnErrorEnable == 1)
                {
                    OnError?.Invoke(this, new OnErrorArgs(error, "IPAddr is not set"));
                }
                return error;
            }
            UID = ++lastUid;
            return UID;
        }

        public void Close()
        {
            UID = -1;
            live = false;
            GetPlayStatus = 0;
            GetPlaySpeed = 0;
            RepaintPicture();
        }

        public int Connect(int uid)
        {
            if (string.IsNullOrEmpty(IPAddr) || IPAddr == "0.0.0.0")
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            UID = uid;
            return 0;
        }

        public void DisConnect()
        {
            Close();
        }

        #endregion

        #region Play

        // Opens at IPAddr first when not open, as the camera control connects by itself.
        public int PlayLive(int ch, int mode)
        {
            int ret = IsOpen ? 0 : Open();
            if (ret < 0)
            {
                return ret;
            }
            channel = ch;
            live = true;
            return SetPlay((int)PlayStatus.PLAY_STATUS_FORWARD, 1);
        }

        public int Play(int ch, string timedate, int mode)
        {
            if (!IsOpen)
            {
                return (int)API_ERROR.API_ERROR_Not_Open;
            }
            if (!SetFrameTime(timedate))
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            channel = ch;
            RaiseRecordStatus();
            return SetPlay((int)PlayStatus.PLAY_STATUS_FORWARD, 1);
        }

        public int PlayControl(int cmd, int speed, int mode)
        {
            if (!IsOpen)
            {
                return (int)API_ERROR.API_ERROR_Not_Open;
            }
            return SetPlay(cmd, speed);
        }

        public int PlayControlByTime(string time, int isDst, int mode)
        {
            if (!IsOpen)
            {
                return (int)API_ERROR.API_ERROR_Not_Open;
            }
            if (!SetFrameTime(time))
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            RaiseRecordStatus();
            return 0;
        }

        public int MultiSyncPause()
        {
            if (!IsOpen)
            {
                return (int)API_ERROR.API_ERROR_Not_Open;
            }
            GetPlaySpeed = 0;
            return 0;
        }

        public int MultiSyncTime(string time, int isDst)
        {
            return PlayControlByTime(time, isDst, 0);
        }

        private int SetPlay(int status, int speed)
        {
            GetPlayStatus = status;
            GetPlaySpeed = speed;
            imageCleared = false;
            if (OnPlayStatusEnable == 1)
            {
                OnPlayStatus?.Invoke(this, new OnStatusArgs { channel = channel, status = status });
            }
            if (OnImageRefreshEnable == 1)
            {
                OnImageRefresh?.Invoke(this, new NONEArgs());
            }
            RepaintPicture();
            return 0;
        }

        // Playback of any time is a recording of type 1 with no next recording.
        private void RaiseRecordStatus()
        {
            if (OnRecordStatusEnable == 1)
            {
                OnRecordStatus?.Invoke(this, new OnRecordStatusArg(1, PlayedTime, 0, null, 0));
            }
        }

        #endregion

        #region Camera commands

        public int RecCtrl(int ch, int cmd, int mode)
        {
            return IsOpen ? 0 : (int)API_ERROR.API_ERROR_Not_Open;
        }

        public int AudioSend(int cmd)
        {
            return IsOpen ? 0 : (int)API_ERROR.API_ERROR_Not_Open;
        }

        public int setMultiAutoStMode(int ch, int cmd, int streamType, int streamNumber)
        {
            return IsOpen ? 0 : (int)API_ERROR.API_ERROR_Not_Open;
        }

        public int setInternetModeCam(int ch, int cmd, int streamType, int streamNumber)
        {
            return IsOpen ? 0 : (int)API_ERROR.API_ERROR_Not_Open;
        }

        public string GetInfoString(string key)
        {
            return string.Empty;
        }

        #endregion

        #region Overlays and decoder

        // cmd 0 takes the title away.
        public int TitleOperation(int id, int cmd, string text, int x, int y, int align, string font, int fontSize, int fore, int border, int style)
        {
            if (cmd == 0)
            {
                titles.Remove(id);
            }
            else
            {
                titles[id] = text;
            }
            return 0;
        }

        public string GetTitle(int id)
        {
            string text;
            return titles.TryGetValue(id, out text) ? text : string.Empty;
        }

        public int BoxOperation(int id, int cmd, int color, int size, int x1, int y1, int x2, int y2)
        {
            if (cmd == (int)BOXOPERATION_BOXTYPE.HIDDEN)
            {
                boxes.Remove(id);
            }
            else
            {
                boxes[id] = new[] { cmd, color, size, x1, y1, x2, y2 };
            }
            return 0;
        }

        public int DigitalZoomMove(int x, int y)
        {
            return 0;
        }

        public int SetIntelligentView(int type, int cmd)
        {
            return 0;
        }

        public int SetH264DecMaxRate(int id, int res, int maxframe)
        {
            return 0;
        }

        #endregion

        #region FCrop

        public int GetFCropSize()
        {
            FCropSizeCropW = fcropSize[0];
            FCropSizeCropH = fcropSize[1];
            FCropSizeImageW = fcropSize[2];
            FCropSizeImageH = fcropSize[3];
            return 0;
        }

        public int SetFCropSize(int cw, int ch, int iw, int ih)
        {
            fcropSize[0] = cw;
            fcropSize[1] = ch;
            fcropSize[2] = iw;
            fcropSize[3] = ih;
            return 0;
        }

        public int GetFCropPos(int id)
        {
            if (id < 1 || id > 4)
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            FCropPosX = fcropPos[id][0];
            FCropPosY = fcropPos[id][1];
            FCropPosImageW = fcropPos[id][2];
            FCropPosImageH = fcropPos[id][3];
            return 0;
        }

        public int SetFCropPos(int id, int x, int y, int iw, int ih)
        {
            if (id < 1 || id > 4)
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            fcropPos[id] = new[] { x, y, iw, ih };
            return 0;
        }

        public int GetFCropZoom(int id)
        {
            if (id < 1 || id > 4)
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            FCropZoomValue = fcropZoom[id];
            return 0;
        }

        public int SetFCropZoom(int id, int zoom)
        {
            if (id < 1 || id > 4)
            {
                return (int)API_ERROR.API_ERROR_ParameterInvalid;
            }
            fcropZoom[id] = zoom;
            return 0;
        }

        #endregion

        #region Picture

        // The decoded picture, at the stream's resolution.
        public Bitmap getBitmapImage()
        {
            return DrawBitmap(ImageResolutionWidth, ImageResolutionHeight);
        }

        public int SaveJpegImage(string path)
        {
            return SaveImage(path, ImageFormat.Jpeg);
        }

        public int SaveBitmapImage(string path)
        {
            return SaveImage(path, ImageFormat.Bmp);
        }

        private int SaveImage(string path, ImageFormat format)
        {
            return SavePicture(ImageResolutionWidth, ImageResolutionHeight, path, format) ? 0 : (int)API_ERROR.API_ERROR_ParameterInvalid;
        }

        protected override string PictureText
        {
            get { return IPAddr + "  ch" + channel + "  " + GetFrameTime; }
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseDownEnable == 1)
            {
                MouseDown?.Invoke(this, new OnMouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), e.X, e.Y));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (MouseUpEnable == 1)
            {
                MouseUp?.Invoke(this, new OnMouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), e.X, e.Y));
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (MouseMoveEnable == 1)
            {
                MouseMove?.Invoke(this, new OnMouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), e.X, e.Y));
            }
            base.OnMouseMove(e);
        }

        // The wheel's x, y are on the screen, as the callers take them (PointFromScreen).
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (MouseWheelEnable == 1)
            {
                Point p = PointToScreen(e.Location);
                MouseWheel?.Invoke(this, new OnMouseWArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), (short)e.Delta, p.X, p.Y));
            }
            base.OnMouseWheel(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (DblClickEnable == 1)
            {
                DblClick?.Invoke(this, new OnMouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), e.X, e.Y));
            }
            base.OnMouseDoubleClick(e);
        }

        #endregion
    }
}
