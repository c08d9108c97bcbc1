// Stand-in for the ASR500 recorder's viewer control ASM970.Lib.EvApi.UserEvAPI (the recorder's SDK cannot be had here).
// A plain WinForms UserControl with only the members the library uses: it keeps its settings, "opens" any address
// other than empty or 0.0.0.0 without connecting anywhere (no network connection is made), and its picture is its
// own surface (a dark background with the address, camera index and frame time).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ASM970.Lib.ipropsapi;  // StandInPictureControl, MouseCodes

namespace ASM970.Lib.EvApi
{
    public class UserEvAPI : StandInPictureControl
    {
        private const int ErrorNotOpen = -1;
        private const int ErrorParameter = -2;
        private const int PlayForward = 1;

        private bool opened;
        private uint cameraIndex;

        public class MonitorInfo
        {
            public IntPtr WindowHandle;
            public string FrameTime;
            public int ResolutionWidth;
            public int ResolutionHeight;
            public int PicturePosTopX;
            public int PicturePosTopY;
            public int PicturePosBottomX;
            public int PicturePosBottomY;
        }

        public enum USREV_HLSSTATUS
        {
            HLS_STREAM_NONE = 0
        }

        #region Settings

        public string IPAddr { get; set; } = string.Empty;
        public ushort Port { get; set; } = 80;
        public int HttpTimeout { get; set; } = 10;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public int ErrorEnable { get; set; }
        public int PictureFitMode { get; set; }
        public int FastLiveMode { get; set; }
        public int SleepMilliseconds { get; set; }
        public int AutoLowRateModeTime { get; set; }
        public int SetFrameFullrateTimerIntervalReversePlay { get; set; }
        public int AudioRcvEnable { get; set; }
        public int Volume { get; set; }
        public int Mute { get; set; }
        public int FastPlayMode { get; set; }
        public int SkipRecordGap { get; set; }
        public int GapClearImage { get; set; }
        public int PSAPIPlayStatusEnable { get; set; }
        public int RecordStatusEnable { get; set; }
        public int MouseUpEnable { get; set; }
        public int MouseDownEnable { get; set; }
        public int MouseWheelEnable { get; set; }
        public int MouseMoveEnable { get; set; }
        public int DblclickEnable { get; set; }
        public int PlaySearchInterval { get; set; }
        public int PlayCacheInterval { get; set; }
        public int PlayStartFrameThresh { get; set; }
        public int RevPlaySearchInterval { get; set; }
        public int RevPlayCacheInterval { get; set; }
        public int HispeedPlaySearchInterval { get; set; }
        public int HispeedPlayCacheInterval { get; set; }
        public int HispeedPlayStartFrameThresh { get; set; }
        public int HispeedRevPlaySearchInterval { get; set; }
        public int HispeedRevPlayCacheInterval { get; set; }
        public int FramePlaySearchInterval { get; set; }
        public int FramePlayCacheInterval { get; set; }
        public int FrameRevPlaySearchInterval { get; set; }
        public int FrameRevPlayCacheInterval { get; set; }

        #endregion

        #region State read back

        // Live shows the current moment in UTC; playback shows the time it was sent to.
        public string FrameTime
        {
            get { return ShownFrameTime(DateTime.UtcNow); }
        }

        public int Speed { get; private set; }
        public int PSAPIPlayStatus { get; private set; }

        // The picture is the client area.
        public int ResolutionWidth
        {
            get { return ClientSize.Width; }
        }

        public int ResolutionHeight
        {
            get { return ClientSize.Height; }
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

        #endregion

        #region Events

        public event EventHandler<MouseArgs> evMouseUp;
        public event EventHandler<MouseArgs> evMouseDown;
        public event EventHandler<MouseArgs> evMouseWheel;
        public event EventHandler<MouseArgs> evMouseDblclick;
        public event EventHandler<ErrorArgs> evError;
        public event EventHandler<PSAPIPlayStatusArgs> evPSAPIPlayStatus;
        public event EventHandler<RecordStatus> evRecordStatus;

        #endregion

        #region Connection and play

        public int Open()
        {
            if (string.IsNullOrEmpty(IPAddr) || IPAddr == "0.0.0.0")
            {
                if (ErrorEnable == 1)
                {
                    evError?.Invoke(this, new ErrorArgs(ErrorParameter, "IPAddr is not set"));
                }
                return ErrorParameter;
            }
            opened = true;
            return 0;
        }

        public void Close()
        {
            opened = false;
            live = false;
            PSAPIPlayStatus = 0;
            Speed = 0;
            RepaintPicture();
        }

        public bool IsOpened()
        {
            return opened;
        }

        // Camera IDs count from 1, indexes from 0.
        public uint CameraID2Index(uint cameraId)
        {
            return cameraId == 0 ? 0 : cameraId - 1;
        }

        public int StartLive(uint index)
        {
            if (!opened)
            {
                return ErrorNotOpen;
            }
            cameraIndex = index;
            live = true;
            return SetPlay(PlayForward, 1);
        }

        public int Play(uint index, string timedate)
        {
            if (!opened)
            {
                return ErrorNotOpen;
            }
            if (!SetFrameTime(timedate))
            {
                return ErrorParameter;
            }
            cameraIndex = index;
            RaiseRecordStatus();
            return SetPlay(PlayForward, 1);
        }

        public int PlayControl(int cmd, int speed)
        {
            if (!opened)
            {
                return ErrorNotOpen;
            }
            return SetPlay(cmd, speed);
        }

        public int PlayControlByTime(string time)
        {
            if (!opened)
            {
                return ErrorNotOpen;
            }
            if (!SetFrameTime(time))
            {
                return ErrorParameter;
            }
            RaiseRecordStatus();
            return 0;
        }

        public int MultiSyncPause()
        {
            if (!opened)
            {
                return ErrorNotOpen;
            }
            Speed = 0;
            return 0;
        }

        public int MultiSyncTime(string time, int isDst)
        {
            return PlayControlByTime(time);
        }

        // The picture fills the client area, so there is nothing to fetch.
        public int GetPicturePosition()
        {
            return 0;
        }

        private int SetPlay(int status, int speed)
        {
            PSAPIPlayStatus = status;
            Speed = speed;
            imageCleared = false;
            if (PSAPIPlayStatusEnable == 1)
            {
                evPSAPIPlayStatus?.Invoke(this, new PSAPIPlayStatusArgs(status, cameraIndex));
            }
            RepaintPicture();
            return 0;
        }

        // Playback of any time is a recording of type 1 with no next recording.
        private void RaiseRecordStatus()
        {
            if (RecordStatusEnable == 1)
            {
                evRecordStatus?.Invoke(this, new RecordStatus { RecType = 1, RecTime = PlayedTime });
            }
        }

        #endregion

        #region Picture

        // Writes the picture as a bitmap for a ".bmp" name, else as JPEG.
        public int SaveImage(string path)
        {
            ImageFormat format = string.Equals(Path.GetExtension(path), ".bmp", StringComparison.OrdinalIgnoreCase) ? ImageFormat.Bmp : ImageFormat.Jpeg;
            return SavePicture(ClientSize.Width, ClientSize.Height, path, format) ? 0 : ErrorParameter;
        }

        protected override string PictureText
        {
            get { return IPAddr + "  camera " + cameraIndex + "  " + FrameTime; }
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseDownEnable == 1)
            {
                evMouseDown?.Invoke(this, new MouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), 0, e.X, e.Y));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (MouseUpEnable == 1)
            {
                evMouseUp?.Invoke(this, new MouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), 0, e.X, e.Y));
            }
            base.OnMouseUp(e);
        }

        // The wheel's x, y are on the screen, as the callers take them (PointFromScreen).
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (MouseWheelEnable == 1)
            {
                Point p = PointToScreen(e.Location);
                evMouseWheel?.Invoke(this, new MouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), e.Delta, p.X, p.Y));
            }
            base.OnMouseWheel(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (DblclickEnable == 1)
            {
                evMouseDblclick?.Invoke(this, new MouseArgs(MouseCodes.Button(e.Button), MouseCodes.Shift(), 0, e.X, e.Y));
            }
            base.OnMouseDoubleClick(e);
        }

        #endregion
    }
}
