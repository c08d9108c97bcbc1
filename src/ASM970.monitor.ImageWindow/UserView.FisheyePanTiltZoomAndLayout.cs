/*
 * Drives the fisheye crop (FCrop) pan, tilt, zoom and click-centering of the UserPsapi control
 * hosted in windowsFormsHost1, and also holds small event-argument and settings types, the
 * fisheye-mode tests and the code-built layout of UserView. The public crop entry points
 * FCropClickCentering, FCropPanTilt and FCropDragZoom turn a screen offset or stick value into
 * crop pixels using the child's current crop size and zoom. Each then hands that step to
 * FCropPosMoveAtPanTilt, which turns it according to the installation method, pulls the result
 * inside the fisheye circle and writes it back only when it differs. Each Get call on the child
 * fills properties that are read right after it, so that order must hold. Two registry values tune
 * the step size and the rotation rule, and ASR500 devices skip crop handling and return 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;

using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.WriteLog;
using ASM970.Lib.Common;
using ASM970.Lib.ipropsapi;


using ASM970.monitor.WriteLog;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// Event arguments carrying a command value and a speed; both are set only by the constructor
    /// and exposed read-only.
    /// </summary>
    public class PlayControlArgs : EventArgs
    {
        private int _CommandB;
        private int _Speed;
        public PlayControlArgs(int CommandB, int Speed)
        {
            _CommandB = CommandB;
            _Speed = Speed;
        }
        public int CommandB
        {
            get { return this._CommandB; }
        }

        public int Speed
        {
            get { return this._Speed; }
        }

    }

    /// <summary>
    /// Event arguments carrying a single string that cannot be changed after construction.
    /// </summary>
    public class EventArgsString : EventArgs
    {
        private string _StringParam;

        public EventArgsString(string param)
        {
            _StringParam = param;
        }

        public string StringParam
        {
            get { return _StringParam; }
        }
    }

    /// <summary>
    /// Pairs a text with a vertical position; both properties are plain and mutable.
    /// </summary>
    class OSDInfo
    {
        public int yPos
        {
            get;
            set;
        }
        public string text
        {
            get;
            set;
        }
    }

    /// <summary>
    /// String names of fisheye image modes; the mode switches further down compare integer
    /// FisheyeImageMode codes, not these strings.
    /// </summary>
    public class FISHEYEIMAGEMODESTRING
    {
        public const string FISHEYE_3M = "3m_fisheye";
        public const string FISHEYE_1_3M = "1.3m_fisheye";
        public const string SINGLEPTZ = "SinglePTZ";
        public const string QUADPTZ = "QuadPTZ";
        public const string PANORAMA = "panorama";
        public const string PANORAMA_1M = "1m_panorama";
        public const string WPANORAMA = "wpanorama";
        public const string WPANORAMA_1M = "1m_wpanorama";
        public const string PANO_SPTZ = "panorama_SinglePTZ";
        public const string PANO_QPTZ = "panorama_QuadPTZ";
        public const string WPANO_SPTZ = "wpanorama_SinglePTZ";
        public const string WPANO_QPTZ = "wpanorama_QuadPTZ";
        public const string PANO2M_FISH = "panorama_1.3m_fisheye";
        public const string PANO1M_FISH = "1m_panorama_1.3m_fisheye";
        public const string WPANO2M_FISH = "wpanorama_1.3m_fisheye";
        public const string WPANO1M_FISH = "1m_wpanorama_1.3m_fisheye";
        public const string FISH_QPTZ = "1.3m_fisheye_QuadPTZ";
        public const string QUADSTREAM = "4stream";
        public const string FISHEYE_4M = "4m_fisheye";
        public const string FISHEYE_9M = "9m_fisheye";
        public const string FISH4M_WPANO = "4m_fisheye_wpanorama";
        public const string FISH4M_QPTZ = "4m_fisheye_QuadPTZ";
        public const string FISH4M_PANO = "4m_fisheye_panorama";
        public const string FISH8M_WPANO = "8m_fisheye_wpanorama";
        public const string FISH8M_QPTZ = "8m_fisheye_QuadPTZ";
        public const string FISH8M_PANO = "8m_fisheye_panorama";
    }

    /// <summary>
    /// Snapshot of connection and stream parameters, compared against a UserView by EqualParamLive
    /// and EqualParamPlay.
    /// </summary>
    public class ClsPSAPISetting
    {
        public string IPAddress
        {
            get;
            set;
        }
        public int DeviceType
        {
            get;
            set;
        }
        public int PortNo
        {
            get;
            set;
        }
        public string USRName
        {
            get;
            set;
        }
        public string PassWD
        {
            get;
            set;
        }
        public int StreamFormat
        {
            get;
            set;
        }
        public int CHNo
        {
            get;
            set;
        }
        public string TIME
        {
            get;
            set;
        }
        public string PLAYCMD
        {
            get;
            set;
        }
        public int STEP
        {
            get;
            set;
        }
        public string MODEL
        {
            get;
            set;
        }
        public int INetMode
        {
            get;
            set;
        }
        public int HlsState
        {
            get;
            set;
        }

        /// <summary>
        /// -1 marks an unset numeric value, so a fresh instance matches a view on those fields only
        /// where the view also reports -1; HlsState and INetMode start at 0 instead.
        /// </summary>
        public ClsPSAPISetting() {
            DeviceType = -1;
            PortNo = -1;
            StreamFormat = -1;
            CHNo = -1;
            STEP = -1;
            HlsState = 0;
            INetMode = 0;
        }

        /// <summary>
        /// True only when all nine values match the view. Equals is called on the view's IPAddr,
        /// UserName and Password, so those must be non-null, while a null on this side simply gives
        /// false.
        /// </summary>
        public bool EqualParamLive(UserView usrViewCtrl)
        {
            bool ret = false;
            if (usrViewCtrl.IPAddr.Equals(this.IPAddress) &&
                usrViewCtrl.DeviceType == this.DeviceType &&
                usrViewCtrl.HttpPort == this.PortNo &&
                usrViewCtrl.UserName.Equals(this.USRName) &&
                usrViewCtrl.Password.Equals(this.PassWD) &&
                usrViewCtrl.StreamFormat == this.StreamFormat &&
                usrViewCtrl.DispCH == this.CHNo &&
                usrViewCtrl.HlsState == this.HlsState &&
                usrViewCtrl.INetMode == this.INetMode)
                ret = true;

            return ret;
        }

        /// <summary>
        /// Playback matching compares only the address and the channel, so differences in
        /// credentials, port or stream format are ignored here.
        /// </summary>
        public bool EqualParamPlay(UserView usrViewCtrl)
        {
            bool ret = false;
            if (usrViewCtrl.IPAddr.Equals(this.IPAddress) &&
                usrViewCtrl.DispCH == this.CHNo)
                ret = true;

            return ret;
        }
    }

    /// <summary>
    /// UserView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : UserControl
    {
        #region FCropAPI
        /// <summary>
        /// FCropAPI zoom clear
        /// </summary>
        public int FCropZoomClear()
        {
            // ret changes only when SetFCropZoom is called, so -1 comes back when nothing is
            // hosted or when every crop already sits at the default; otherwise it holds the result
            // of the last set.
            int ret = -1;

            // ASR500 devices have no crop handling here and report success without calling the
            // child.
            if (this.DeviceType == DeviceType_ASR500)
            {
                ret = 0;
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    // 10 is the zoom at which the crop-size scaling used elsewhere (size * 10 /
                    // zoom) leaves the size unchanged.
                    int defaultZoom = 10;
                    // Crops 1 to 4 are each read and reset only when they differ, so crops already
                    // at the default get no set call.
                    for (int index = 1; index <= 4; index++)
                    {
                        ((UserPsapi)windowsFormsHost1.Child).GetFCropZoom(index);
                        // FCropZoomValue was filled by the GetFCropZoom call just above and holds
                        // that crop's zoom.
                        if (((UserPsapi)windowsFormsHost1.Child).FCropZoomValue != defaultZoom)
                        {
                            ret = ((UserPsapi)windowsFormsHost1.Child).SetFCropZoom(index, defaultZoom);
                            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString() + " SetFCropZoom(" + index.ToString() + "," + defaultZoom.ToString() + ") ret:[" + ret.ToString() + "]", LogLevel.TRACE);
                        }
                    }
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString() + " FCropZoomClear ret:[" + ret.ToString() + "]", LogLevel.TRACE);
                }
            }

            return ret;
        }

        /// <summary>
        /// FCropAPI centering at the clicked image position
        /// </summary>
        /// <param name="x">image click position x </param>
        /// <param name="y">image click position y </param>
        /// <param name="areaW">image width</param>
        /// <param name="areaH">image height</param>
        public int FCropClickCentering(int x, int y, int areaW, int areaH)
        {
            Trace.WriteLine("FCropClickCentering(" + x.ToString() + "," + y.ToString() + "," + areaW.ToString() + "," + areaH.ToString() + ")");
            // Starting at 0 means a missing hosted child returns 0 here, unlike FCropZoomClear,
            // which returns -1.
            int ret = 0;

            if (this.DeviceType == DeviceType_ASR500)
            {
                ret = 0;
            }
            else
            {
                if (windowsFormsHost1.Child != null)
                {
                    int areaMaxW = areaW;
                    int areaMaxH = areaH;
                    int areaCenterW = areaMaxW / 2;
                    int areaCenterH = areaMaxH / 2;

                    // Offset of the click from the centre of the whole area; a click at (500,300)
                    // in a 640x480 area gives (180,60).
                    System.Windows.Point posPoint = new System.Windows.Point(x - areaCenterW, y - areaCenterH);

                    int cropId = 0;
                    // In the quad layout each quadrant is half the width and height, so the offset
                    // is re-measured from the selected quadrant's centre. Cases 1 and 3 subtract
                    // from the whole-area offset, which puts the right-hand quadrant centres at
                    // three quarters of the width. With 640x480, case 0 and a click at (100,100)
                    // give (100-160, 100-120) = (-60,-20).
                    if (this.QuadPTZSelectAreaVisible)
                    {
                        switch (this.QuadPTZSelectArea)
                        {
                            case 0: cropId = 1; posPoint.X = x - (areaCenterW / 2); posPoint.Y = y - (areaCenterH / 2); areaMaxW = areaMaxW / 2; areaMaxH = areaMaxH / 2; break;
                            case 1: cropId = 2; posPoint.X = posPoint.X - (areaCenterW / 2); posPoint.Y = y - (areaCenterH / 2); areaMaxW = areaMaxW / 2; areaMaxH = areaMaxH / 2; break;
                            case 2: cropId = 3; posPoint.X = x - (areaCenterW / 2); posPoint.Y = posPoint.Y - (areaCenterH / 2); areaMaxW = areaMaxW / 2; areaMaxH = areaMaxH / 2; break;
                            case 3: cropId = 4; posPoint.X = posPoint.X - (areaCenterW / 2); posPoint.Y = posPoint.Y - (areaCenterH / 2); areaMaxW = areaMaxW / 2; areaMaxH = areaMaxH / 2; break;
                            // Any other area value keeps the whole-area offset and sizes and
                            // drives crop 1.
                            default: cropId = 1; break;
                        }
                    }
                    else
                    {
                        cropId = 1;
                    }

                    // GetFCropSize fills FCropSizeCropW and FCropSizeCropH; its return value is
                    // overwritten before use.
                    ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropSize();

                    int cw = ((UserPsapi)windowsFormsHost1.Child).FCropSizeCropW;
                    int ch = ((UserPsapi)windowsFormsHost1.Child).FCropSizeCropH;

                    ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropZoom(cropId);

                    int zoomValue = ((UserPsapi)windowsFormsHost1.Child).FCropZoomValue;

                    int cwNow = cw;
                    int chNow = ch;

                    // Zoom shrinks the visible crop: a crop width of 640 at zoom 20 gives
                    // 640*10/20 = 320. A zero or negative zoom leaves the full size and avoids
                    // dividing by zero.
                    if (0 < zoomValue)
                    {
                        cwNow = (cw * 10) / zoomValue;
                        chNow = (ch * 10) / zoomValue;
                    }

                    // Scales the screen offset into crop pixels; an offset of 180 in a 640-wide
                    // area with cwNow 320 becomes 90.
                    System.Windows.Point movePoint = PointConvertOnImageRatio(posPoint, areaMaxW, areaMaxH, cwNow, chNow);

                    int moveX = (int)movePoint.X;
                    // Y is negated here and negated back inside FCropPosMoveAtPanTilt, so the
                    // offset reaches the position maths with its screen sign restored.
                    int moveY = (int)movePoint.Y * -1;

                    // The installation method, cast to int, selects which rotation rule
                    // FCropPosMoveAtPanTilt applies.
                    ret = FCropPosMoveAtPanTilt(moveX, moveY, cropId, (int)this.InstallationMethod);
                }
            }

            return ret;
        }

        /// <summary>
        /// FCropAPI 
        /// </summary>
        /// <param name="panValue">64 to -64</param>
        /// <param name="tiltValue">64 to -64</param>
        public int FCropPanTilt(int panValue, int tiltValue)
        {
            int ret = -1;
            int panMax = 64;
            int panMin = (panMax * -1);

            if (this.DeviceType == DeviceType_ASR500)
            {
                ret = 0;
            }
            else
            {
                // 1000 on either axis means no movement on that axis.
                if (panValue == 1000)
                {
                    panValue = 0;
                }

                if (tiltValue == 1000)
                {
                    tiltValue = 0;
                }

                // Both axes are clamped to [-64, 64]; tilt reuses the pan bounds.
                if (panValue < panMin)
                {
                    panValue = panMin;
                }
                else if (panMax < panValue)
                {
                    panValue = panMax;
                }

                if (tiltValue < panMin)
                {
                    tiltValue = panMin;
                }
                else if (panMax < tiltValue)
                {
                    tiltValue = panMax;
                }

                // With no movement left after clamping, the method returns 0 without touching the
                // device.
                if (panValue == 0 && tiltValue == 0) return 0;

                int cropID = 1;

                // Unlike the click and drag paths, the selected area is used here without checking
                // QuadPTZSelectAreaVisible.
                switch (this.QuadPTZSelectArea)
                {
                    case 0: cropID = 1; break;
                    case 1: cropID = 2; break;
                    case 2: cropID = 3; break;
                    case 3: cropID = 4; break;
                    default: cropID = 1; break;
                }

                // The sub-method reads windowsFormsHost1.Child directly, so a hosted UserPsapi is
                // required on this path.
                ret = FCropPanTilt_sub(panValue, tiltValue, cropID);
                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString() + " FCropPanTilt panValue:[" + panValue.ToString() + "] tiltValue:[" + tiltValue.ToString() + "] ret:[" + ret.ToString() + "]", LogLevel.TRACE);
            }
            return ret;
        }
        /// <summary>
        /// Turns a stick value of up to ±64 into a crop-pixel step. Crop 640x480 at zoom 20 gives
        /// 320x240; with a ratio of 16 that is 20x15 per full deflection, so pan 64 gives 20 and
        /// tilt -32 gives 15*-32/64 = -7 after truncation toward zero.
        /// </summary>
        private int FCropPanTilt_sub(int panValue, int tiltValue, int cropID)
        {
            int ret = 0;

            ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropSize();
            Trace.WriteLine("GetFCropSize() : " + ret.ToString());

            int cropSizeCropW = ((UserPsapi)windowsFormsHost1.Child).FCropSizeCropW;
            int cropSizeCropH = ((UserPsapi)windowsFormsHost1.Child).FCropSizeCropH;
            int cropSizeImageW = ((UserPsapi)windowsFormsHost1.Child).FCropSizeImageW;
            int cropSizeImageH = ((UserPsapi)windowsFormsHost1.Child).FCropSizeImageH;

            ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropZoom(cropID);
            Trace.WriteLine("GetFCropZoom(" + cropID.ToString() + ") : " + ret.ToString());
            int zoomValue = ((UserPsapi)windowsFormsHost1.Child).FCropZoomValue;

            int areaCW = (cropSizeCropW * 10) / zoomValue;
            int areaCH = (cropSizeCropH * 10) / zoomValue;

            int moveRational = 16;
            // moveRational divides the visible crop, so a full-scale deflection moves
            // 1/moveRational of it; a larger registry value gives smaller steps.
            ClsRegAccess client = new ClsRegAccess();
            moveRational = client.getRegData("SOFTWARE\\Lorvolin\\ASM970\\Monitor\\FisheyeControl", "PanTiltMoveRatio",
                16,
                1,
                256);

            int resolutionDirectionCW = areaCW / moveRational;
            int resolutionDirectionCH = areaCH / moveRational;

            int fCropMax = 64;
            // 64 is the full-scale stick value, matching the clamp in FCropPanTilt.
            int moveRatioDirectionCW = (resolutionDirectionCW * panValue) / fCropMax;
            int moveRatioDirectionCH = (resolutionDirectionCH * tiltValue) / fCropMax;

            ret = FCropPosMoveAtPanTilt(moveRatioDirectionCW, moveRatioDirectionCH, cropID, (int)this.InstallationMethod);
            return ret;
        }

        #region FCropPosition Enum
        /// <summary>
        /// Compared by integer value against movingType in FCropPosMoveAtPanTilt; Wall, and any
        /// value not listed, takes the plain-offset branch.
        /// </summary>
        public enum InstallationMethodType
        {
            Ceiling = 0,
            Wall = 1,
            UpsideDown = 2
        }
        public InstallationMethodType InstallationMethod {
            get
            {
                return this._InstallationMethod;
            }
            set
            {
                _InstallationMethod = value;
            }
        }
        #endregion

        /// <summary>
        /// Reads the crop's current position, applies the step according to the installation and
        /// computation method, pulls the point inside the fisheye circle and writes it only when it
        /// differs. It returns SetFCropPos's result after a write, GetFCropPos's result otherwise,
        /// and 0 when nothing is hosted.
        /// </summary>
        private int FCropPosMoveAtPanTilt(int pan, int tilt, int cropID, int movingType)
        {
            Trace.WriteLine("FCropPosMoveAtPanTilt(" + pan.ToString() + "," + tilt.ToString() + "," + cropID.ToString() + "," + movingType.ToString() + ")");
            int ret = 0;

            if (windowsFormsHost1.Child != null)
            {
                // Undoes the tilt negation made by the callers.
                System.Windows.Point movePoint = new System.Windows.Point(pan,(tilt*-1));

                // Fills FCropPosX, FCropPosY, FCropPosImageW and FCropPosImageH for this crop,
                // which are read next.
                ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropPos(cropID);

                int posX = ((UserPsapi)windowsFormsHost1.Child).FCropPosX;
                int posY = ((UserPsapi)windowsFormsHost1.Child).FCropPosY;
                int posImageW = ((UserPsapi)windowsFormsHost1.Child).FCropPosImageW;
                int posImageH = ((UserPsapi)windowsFormsHost1.Child).FCropPosImageH;

                ClsRegAccess client = new ClsRegAccess();
                // A registry value of 1 selects rotating the step itself; any other value selects
                // re-projecting the position in polar form.
                int computationMethod = client.getRegData("SOFTWARE\\Lorvolin\\ASM970\\Monitor\\FisheyeControl", "PanTiltComputationMethod", 0,
                                    0, 1);

                #region fCropComputationMethod
                if (movingType == (int)InstallationMethodType.Ceiling)
                {
                    // Method 1 finds the crop's angle around the image centre, measured from
                    // straight up as atan2(x, -y), and rotates the step by that angle. A crop
                    // straight right of centre gives π/2, so a step of (0,-10) becomes (10,0),
                    // moving straight outward.
                    if (computationMethod == 1)
                    {
                        int tCenterPointX = posX - (posImageW / 2);
                        int tCenterPointY = posY - (posImageH / 2);
                        double deg = Math.Atan2(tCenterPointX, (tCenterPointY * -1));
                        double roteX = movePoint.X * Math.Cos(deg) - movePoint.Y * Math.Sin(deg);
                        double roteY = movePoint.X * Math.Sin(deg) + movePoint.Y * Math.Cos(deg);
                        // Convert.ToInt32 rounds to nearest with halves to even, unlike the (int)
                        // truncation used elsewhere.
                        posX += System.Convert.ToInt32(roteX);
                        posY += System.Convert.ToInt32(roteY);
                    }
                    else
                    {
                        // Method 0 places the crop straight above the centre at its current
                        // radius, adds the step there, then rotates the result back by the
                        // original angle. At radius 100 straight up, a step of (10,0) becomes
                        // (10,-100), which adds about 0.0997 rad; the final offset is about
                        // (10,-100), so a pan swings the angle and keeps the radius.
                        int centerPointX = posX - (posImageW / 2);
                        int centerPointY = posY - (posImageH / 2);

                        double angle = Math.Atan2(centerPointX, (centerPointY * -1));
                        double distance = Math.Sqrt(Math.Pow(centerPointX, 2) + Math.Pow(centerPointY, 2));
                        System.Windows.Point targetPoint = new System.Windows.Point(0, distance*-1);
                        System.Windows.Point pointAfterPanTiltMove = new System.Windows.Point(targetPoint.X + movePoint.X, targetPoint.Y + movePoint.Y);

                        // The new radius comes from Y alone, so only the tilt part of the step
                        // changes the distance from centre.
                        double distanceAfterPanTiltMove = (pointAfterPanTiltMove.Y * -1);
                        double deg = Math.Atan2(pointAfterPanTiltMove.X, (pointAfterPanTiltMove.Y * -1));

                        double totalAngle = angle + deg;

                        // The point is rebuilt straight above the centre at the new radius and
                        // rotated by the combined angle, then set back to image coordinates from
                        // the centre.
                        System.Windows.Point rotePoint = new System.Windows.Point(0, distanceAfterPanTiltMove * -1);
                        double roteX = rotePoint.X * Math.Cos(totalAngle) - rotePoint.Y * Math.Sin(totalAngle);
                        double roteY = rotePoint.X * Math.Sin(totalAngle) + rotePoint.Y * Math.Cos(totalAngle);
                        posX = (posImageW / 2) + System.Convert.ToInt32(roteX);
                        posY = (posImageH / 2) + System.Convert.ToInt32(roteY);
                    }
                }
                else if (movingType == (int)InstallationMethodType.UpsideDown)
                {
                    // Upside-down mounting uses the same two rules as ceiling mounting, with the
                    // step negated on both axes first.
                    if (computationMethod == 1)
                    {
                        movePoint.X = movePoint.X * -1;
                        movePoint.Y = movePoint.Y * -1;
                        int tCenterPointX = posX - (posImageW / 2);
                        int tCenterPointY = posY - (posImageH / 2);
                        double deg = Math.Atan2(tCenterPointX, (tCenterPointY * -1));
                        double roteX = movePoint.X * Math.Cos(deg) - movePoint.Y * Math.Sin(deg);
                        double roteY = movePoint.X * Math.Sin(deg) + movePoint.Y * Math.Cos(deg);
                        posX += System.Convert.ToInt32(roteX);
                        posY += System.Convert.ToInt32(roteY);
                    }
                    else
                    {
                        movePoint.X = movePoint.X * -1;
                        movePoint.Y = movePoint.Y * -1;
                        int centerPointX = posX - (posImageW / 2);
                        int centerPointY = posY - (posImageH / 2);

                        double angle = Math.Atan2(centerPointX, (centerPointY * -1));
                        double distance = Math.Sqrt(Math.Pow(centerPointX, 2) + Math.Pow(centerPointY, 2));
                        System.Windows.Point targetPoint = new System.Windows.Point(0, distance * -1);
                        System.Windows.Point pointAfterPanTiltMove = new System.Windows.Point(targetPoint.X + movePoint.X, targetPoint.Y + movePoint.Y);

                        double distanceAfterPanTiltMove = (pointAfterPanTiltMove.Y * -1);
                        double deg = Math.Atan2(pointAfterPanTiltMove.X, (pointAfterPanTiltMove.Y * -1));

                        double totalAngle = angle + deg;

                        System.Windows.Point rotePoint = new System.Windows.Point(0, distanceAfterPanTiltMove * -1);
                        double roteX = rotePoint.X * Math.Cos(totalAngle) - rotePoint.Y * Math.Sin(totalAngle);
                        double roteY = rotePoint.X * Math.Sin(totalAngle) + rotePoint.Y * Math.Cos(totalAngle);
                        posX = (posImageW / 2) + System.Convert.ToInt32(roteX);
                        posY = (posImageH / 2) + System.Convert.ToInt32(roteY);
                    }
                }
                else
                {
                    // Wall and any other method add the step directly, with no rotation.
                    posX = posX + System.Convert.ToInt32(movePoint.X);
                    posY = posY + System.Convert.ToInt32(movePoint.Y);
                }
                #endregion

                // Keeps the new position inside the image and the fisheye circle before it is
                // sent.
                System.Windows.Point ptInsideFisheyeCircle = PointConvertInsideFisheyeCircle(new System.Windows.Point(posX, posY), posImageW, posImageH);
                posX = (int)ptInsideFisheyeCircle.X;
                posY = (int)ptInsideFisheyeCircle.Y;

                ((UserPsapi)windowsFormsHost1.Child).GetFCropPos(cropID);
                // The position is read again just before comparing, so a set happens only when the
                // position or image size differs from the device's current values.
                if (((UserPsapi)windowsFormsHost1.Child).FCropPosX != posX ||
                    ((UserPsapi)windowsFormsHost1.Child).FCropPosY != posY ||
                    ((UserPsapi)windowsFormsHost1.Child).FCropPosImageW != posImageW ||
                    ((UserPsapi)windowsFormsHost1.Child).FCropPosImageH != posImageH)
                {
                    ret = ((UserPsapi)windowsFormsHost1.Child).SetFCropPos(cropID, posX, posY, posImageW, posImageH);
                    Trace.WriteLine("SetFCropPos(" + cropID.ToString() + "," + posX.ToString() + "," + posY.ToString() + "," + posImageW.ToString() + "," + posImageH.ToString() + ") : " + ret.ToString());
                }
            }

            return ret;
        }

        /// <summary>
        /// Scales each axis by target size over source size: (180,60) from 640x480 to 320x240 gives
        /// (90,30). An axis with a non-positive size gets a ratio of 0 and its coordinate stays 0.
        /// </summary>
        private System.Windows.Point PointConvertOnImageRatio(System.Windows.Point sourcePoint, int sourceImageW, int sourceImageH, int targetImageW, int targetImageH)
        {
            System.Windows.Point targetPoint = new System.Windows.Point();
            double widthRatio = 0;
            double heightRatio = 0;

            if (0 < sourceImageW && 0 < targetImageW)
            {
                widthRatio = (double)targetImageW / (double)sourceImageW;
            }

            if (0 < sourceImageH && 0 < targetImageH)
            {
                heightRatio = (double)targetImageH / (double)sourceImageH;
            }
            
            if (0 < widthRatio)
            {
                targetPoint.X = sourcePoint.X * widthRatio;
            }

            if (0 < heightRatio)
            {
                targetPoint.Y = sourcePoint.Y * heightRatio;
            }
            
            return targetPoint;
        }

        private System.Windows.Point PointConvertInsideFisheyeCircle(System.Windows.Point pos,int areaW,int areaH)
        {
            System.Windows.Point outPoint = new System.Windows.Point();

            // Non-positive sizes fall back to 640x480, and the point is then clamped into the
            // image.
            if (areaW < 1) areaW = 640;
            if (areaH < 1) areaH = 480;

            if (pos.X < 0)
            {
                pos.X = 0;
            }
            else if(areaW <= pos.X)
            {
                pos.X = areaW - 1;
            }

            if (pos.Y < 0)
            {
                pos.Y = 0;
            }
            else if (areaH <= pos.Y)
            {
                pos.Y = areaH - 1;
            }

            double radiusDirectionW = 0;
            double radiusDirectionH = 0;

            // The circle comes from the longer side alone: its diameter is three quarters of it
            // and its centre is at (longer/2, longer*3/8). For 640x480 that is radius 240 centred
            // at (320,240), the image centre.
            if (areaW > areaH)
            {
                radiusDirectionW = areaW;
            }
            else
            {
                radiusDirectionW = areaH;
            }

            radiusDirectionH = radiusDirectionW * 3 / 4;

            double radiusMeter = radiusDirectionH / 2;
            double centerPointRadiusMeterX = radiusDirectionW / 2;
            double centerPointRadiusMeterY = radiusDirectionH / 2;

            double centerPointDistanceX = pos.X - centerPointRadiusMeterX;
            double centerPointDistanceY = pos.Y - centerPointRadiusMeterY;

            // Points strictly inside are kept. Others move to radius-1 along the same angle, so
            // (600,240) at 640x480 becomes (559,240).
            if (Math.Pow(centerPointDistanceX, 2) + Math.Pow(centerPointDistanceY, 2) < Math.Pow(radiusMeter, 2))
            {
                outPoint.X = pos.X;
                outPoint.Y = pos.Y;
            }
            else
            {
                double angle = Math.Atan2(centerPointDistanceY, centerPointDistanceX);
                outPoint.X = (radiusMeter - 1) * Math.Cos(angle);
                outPoint.Y = (radiusMeter - 1) * Math.Sin(angle);

                // Truncating toward zero on each axis keeps the moved point within radius-1 of the
                // centre.
                if (0 < outPoint.X) outPoint.X = Math.Floor(outPoint.X);
                else if (outPoint.X < 0) outPoint.X = Math.Ceiling(outPoint.X);

                if (0 < outPoint.Y) outPoint.Y = Math.Floor(outPoint.Y);
                else if (outPoint.Y < 0) outPoint.Y = Math.Ceiling(outPoint.Y);

                outPoint.X = outPoint.X + centerPointRadiusMeterX;
                outPoint.Y = outPoint.Y + centerPointRadiusMeterY;
            }

            return outPoint;
        }

        /// <summary>
        /// Centres the crop on the middle of the dragged rectangle, then raises the zoom so the
        /// rectangle fills the working area.
        /// </summary>
        public int FCropDragZoom(ClsDragZoom DragZoomData)
        {
            Trace.WriteLine("ASM970.monitor.ImageWindow.UserView.FCropDragZoom : " + DragZoomData.ToString());

            int ret = 0;
            // The working area is StdResX by StdResYNormal, switched to StdResYWide below for 16:9
            // images; drag positions are taken in these units.
            int width = StdResX;
            int height = StdResYNormal;
            // The displayed picture size is used only when the image resolution is not positive.
            int getImageWidth = this.PicturePosBottomX - this.PicturePosTopX;
            if (getImageWidth == 0)
            {
                getImageWidth = (int)this.ImageWidth;
            }
            int getImageHeight = this.PicturePosBottomY - this.PicturePosTopY;
            if (getImageHeight == 0)
            {
                getImageHeight = (int)this.ImageHeight;
            }

            // The GetImageResolution getter is read first, and its value in ret is later
            // overwritten.
            ret = this.GetImageResolution;
            int imageResolutionWidth = this.ImageResolutionWidth;
            int imageResolutionHeight = this.ImageResolutionHeight;

            if (imageResolutionWidth <= 0)
            {
                imageResolutionWidth = getImageWidth;
            }

            if (imageResolutionHeight <= 0)
            {
                imageResolutionHeight = getImageHeight;
            }
            
            // The 16:9 test uses integer division: 1920x1080 gives 120 and 120, so it counts as
            // wide, while 640x480 gives 40 and 53. Near-16:9 sizes can match as well.
            if ((imageResolutionWidth/16) == (imageResolutionHeight/9))
            {
                height = StdResYWide;
            }

            int cropId = 0;
            int tmpWidthCropCenter = width / 2;
            int tmpHightCropCenter = height / 2;
            int tmpAreaW = width;
            int tmpAreaH = height;
            int cropCenterW = tmpAreaW / 2;
            int cropCenterH = tmpAreaH / 2;

            // In the quad layout the area is halved and the centre moves to the selected quadrant,
            // given in full-area coordinates; for width W, case 1's centre X is W/4 + W/2 = 3W/4.
            if (this.QuadPTZSelectAreaVisible)
            {
                switch (this.QuadPTZSelectArea)
                {
                    case 0: cropId = 1; tmpAreaW /= 2; tmpAreaH /= 2; cropCenterW = tmpAreaW / 2; cropCenterH = tmpAreaH / 2; break;
                    case 1: cropId = 2; tmpAreaW /= 2; tmpAreaH /= 2; cropCenterW = (tmpAreaW / 2) + tmpWidthCropCenter; cropCenterH = tmpAreaH / 2; break;
                    case 2: cropId = 3; tmpAreaW /= 2; tmpAreaH /= 2; cropCenterW = tmpAreaW / 2; cropCenterH = (tmpAreaH / 2) + tmpHightCropCenter; break;
                    case 3: cropId = 4; tmpAreaW /= 2; tmpAreaH /= 2; cropCenterW = (tmpAreaW / 2) + tmpWidthCropCenter; cropCenterH = (tmpAreaH / 2) + tmpHightCropCenter; break;
                    default: cropId = 1; break;
                }
            }
            else
            {
                cropId = 1;
            }

            ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropZoom(cropId);
            int zoomValue = ((UserPsapi)windowsFormsHost1.Child).FCropZoomValue;

            ret = ((UserPsapi)windowsFormsHost1.Child).GetFCropSize();
            int cw = ((UserPsapi)windowsFormsHost1.Child).FCropSizeCropW;
            int ch = ((UserPsapi)windowsFormsHost1.Child).FCropSizeCropH;

            int tmpPosX = 0;
            int tmpPosY = 0;
            // Midpoint of the drag whatever its direction: a start of 300 and an end of 100 give
            // 100 + 100 = 200.
            if (DragZoomData.StartPosition.PosX < DragZoomData.EndPosition.PosX)
            {
                tmpPosX = DragZoomData.StartPosition.PosX + ((DragZoomData.EndPosition.PosX - DragZoomData.StartPosition.PosX) / 2);
            }
            else
            {
                tmpPosX = DragZoomData.EndPosition.PosX + ((DragZoomData.StartPosition.PosX - DragZoomData.EndPosition.PosX) / 2);
            }

            if (DragZoomData.StartPosition.PosY < DragZoomData.EndPosition.PosY)
            {
                tmpPosY = DragZoomData.StartPosition.PosY + ((DragZoomData.EndPosition.PosY - DragZoomData.StartPosition.PosY) / 2);
            }
            else
            {
                tmpPosY = DragZoomData.EndPosition.PosY + ((DragZoomData.StartPosition.PosY - DragZoomData.EndPosition.PosY) / 2);
            }

            // The offset of the drag midpoint from the selected area's centre, which is then
            // scaled into crop pixels as in FCropClickCentering.
            int posX = tmpPosX - cropCenterW;
            int posY = tmpPosY - cropCenterH;

            int cwNow = cw;
            int chNow = ch;
            if (0 < zoomValue)
            {
                cwNow = (cw * 10) / zoomValue;
                chNow = (ch * 10) / zoomValue;
            }

            System.Windows.Point movePoint = PointConvertOnImageRatio(new System.Windows.Point(posX, posY), tmpAreaW, tmpAreaH, cwNow, chNow);

            // The move result is not kept; ret reports the zoom step.
            FCropPosMoveAtPanTilt((int)movePoint.X, (int)movePoint.Y * -1, cropId, (int)this.InstallationMethod);

            int newZoom = 10;
            // Drag sizes below 1 become 1 so the zoom division cannot divide by zero.
            int diffX = Math.Abs(DragZoomData.StartPosition.PosX - DragZoomData.EndPosition.PosX);
            int diffY = Math.Abs(DragZoomData.StartPosition.PosY - DragZoomData.EndPosition.PosY);
            if (diffX < 1) diffX = 1;
            if (diffY < 1) diffY = 1;

            // The axis that fills the area first sets the zoom, compared against 4:3 or 16:9 with
            // integer division. With tmpAreaH 480 and a 120-high drag that is taller than 4:3,
            // newZoom is 480*10/120 = 40.
            if (height == StdResYNormal)
            {
                if ((diffX / 4) < (diffY / 3))
                {
                    newZoom = (tmpAreaH * 10) / diffY;
                }
                else
                {
                    newZoom = (tmpAreaW * 10) / diffX;
                }
            }
            else
            {
                if ((diffX / 16) < (diffY / 9))
                {
                    newZoom = (tmpAreaH * 10) / diffY;
                }
                else
                {
                    newZoom = (tmpAreaW * 10) / diffX;
                }
            }

            // The increase is added to the current zoom rather than multiplied: a current 20 and a
            // newZoom of 40 give 20 + 30 = 50.
            int fCropZoom = zoomValue + (newZoom - 10);
            Trace.WriteLine("ASM970.monitor.ImageWindow.UserView.FCropDragZoom \u3000zoom : " + fCropZoom.ToString());

            // The zoom is held within 10 to 80.
            if (fCropZoom < 10)
            {
                fCropZoom = 10;
            }
            else if (80 < fCropZoom)
            {
                fCropZoom = 80;
            }

            ((UserPsapi)windowsFormsHost1.Child).GetFCropZoom(cropId);
            // Set only when it differs from a fresh read, so ret may instead hold the earlier
            // GetFCropSize result.
            if (((UserPsapi)windowsFormsHost1.Child).FCropZoomValue != fCropZoom)
            {
                ret = ((UserPsapi)windowsFormsHost1.Child).SetFCropZoom(cropId, fCropZoom);
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Non-fisheye cameras always allow drag zoom, as does a fisheye view in fisheye mode with
        /// a non-zero crop style; otherwise the FisheyeImageMode code decides.
        /// </summary>
        public bool IsDragZoomForFisheyeCamera()
        {
            bool ret = true;

            if (IsFisheyeMode() && (this.GetFCropStyle() != 0))
            {
                ret = true; 
                return ret;
            }

            if (this.IsFisheyeCamera())
            {
                switch (this.FisheyeImageMode)
                {
                    case 0:
                    case 3:
                    case 4:
                    case 23:
                    case 24:
                        ret = true;
                        break;
                    // For these mode codes, drag zoom depends on the stream: JPEG (StreamFormat 0)
                    // needs JpegImageType 2, and other formats need StreamNumber 2.
                    case 5:
                    case 6:
                    case 9:
                    case 10:
                    case 16:
                    case 26:
                    case 29:
                        if (0 == StreamFormat) {
                            if (2 == JpegImageType) ret = true;
                            else ret = false;
                        }
                        else {
                            if (StreamNumber == 2) ret = true;
                            else ret = false;
                        }
                        break;
                    default:
                        ret = false;
                        break;
                }
            }
            else
            {
                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// A negative viewNum or a non-fisheye camera gives false. Codes 11, 12, 20 and 21 are
        /// always fisheye mode, and code 0 and unlisted codes never are.
        /// </summary>
        public bool IsFisheyeMode()
        {
            bool ret = false;

            if (0 <= this.viewNum)
            {
                if (this.IsFisheyeCamera() == false)
                {
                    return false;
                }

                switch (this.FisheyeImageMode)
                {
                    case 0:
                        ret = false;
                        break;
                    case 11:
                    case 12:
                    case 20:
                    case 21:
                        ret = true;
                        break;
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                        // For this group, JPEG streams count only with JpegImageType 3. DeviceType
                        // 2 needs StreamNumber 1 for codes 16 and 25 to 30 and StreamNumber 2 for
                        // the rest, and any other device gives false.
                        if (this.StreamFormat == 0) {

                            if (JpegImageType == 3)
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        else if (this.DeviceType == 2) {
                            if ((this.FisheyeImageMode == 16) ||
                                (this.FisheyeImageMode >= 25 && this.FisheyeImageMode <= 30))
                            {
                                if (StreamNumber == 1)
                                    ret = true;
                                else
                                    ret = false;
                            }
                            else
                            {
                                if (StreamNumber == 2) ret = true;
                                else ret = false;
                            }
                        }
                        else {
                            ret = false;
                        }
                        break;
                    default:
                        ret = false;
                        break;
                }
            }

            return ret;
        }
        /// <summary>
        /// Passes straight through to the hosted child; it reads -1 when nothing is hosted, and a
        /// set is dropped in that case.
        /// </summary>
        public int DigitalZoomMode
        {
            get
            {
                if (windowsFormsHost1.Child != null)
                {
                    return ((UserPsapi)windowsFormsHost1.Child).DigitalZoomMode;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (windowsFormsHost1.Child != null)
                {
                    ((UserPsapi)windowsFormsHost1.Child).DigitalZoomMode = value;
                }
            }
        }

        #region Layout
        /// <summary>
        /// Set on the first InitializeComponent call so that later calls return without building
        /// the visual tree again.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;

            this.UsrView = this;
            this.UsrView.SizeChanged += new System.Windows.SizeChangedEventHandler(this.UsrView_SizeChanged);

            this.viewBorder = new Border() { BorderThickness = new Thickness(2) };
            this.AlarmBorder = new Border() { BorderThickness = new Thickness(2) };
            this.Dummy_Button = new Button();
            this.Dummy_Button.Click += new System.Windows.RoutedEventHandler(this.Button_Click);
            this.InformationBar = new Grid();
            this.UsrViewTitle = new ASM970.monitor.InformationBar.UserViewTitle();
            this.ImageWindow = new Grid();
            this.windowsFormsHost1 = new System.Windows.Forms.Integration.WindowsFormsHost();
            this.windowsFormsHost2 = new System.Windows.Forms.Integration.WindowsFormsHost();

            Grid layoutRoot = new Grid();
            layoutRoot.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            layoutRoot.RowDefinitions.Add(new RowDefinition());

            Grid.SetRowSpan(this.AlarmBorder, 2);
            layoutRoot.Children.Add(this.AlarmBorder);
            Grid.SetRowSpan(this.Dummy_Button, 2);
            layoutRoot.Children.Add(this.Dummy_Button);

            this.InformationBar.Children.Add(this.UsrViewTitle);
            Grid.SetRow(this.InformationBar, 0);
            layoutRoot.Children.Add(this.InformationBar);

            this.ImageWindow.Children.Add(this.windowsFormsHost1);
            this.ImageWindow.Children.Add(this.windowsFormsHost2);
            Grid.SetRow(this.ImageWindow, 1);
            layoutRoot.Children.Add(this.ImageWindow);

            this.viewBorder.Child = layoutRoot;
            this.Content = this.viewBorder;
        }
        #endregion
    }
}
