/*
 * Exposes the view's stream, decoding, audio, mouse-input and drawing-area settings as properties
 * that route each read or write to one of two back ends. The default path casts the control hosted
 * in windowsFormsHost1 to UserPsapi and forwards to it. When nothing is hosted it returns a
 * sentinel: usually -1, sometimes 0, a host size or null. When DeviceType equals
 * DeviceType_ASR500, many getters answer from userEvAPI, from ASR500MonitorInfo or with fixed
 * values, and several setters write to both back ends. The remaining properties wrap local fields,
 * title-bar state and screen bounds, marshaling visibility changes onto the dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ASM970.Lib.Common;
using ASM970.monitor.InformationBar;
using ASM970.Lib.XML;
using ASM970;
using ASM970.monitor.WriteLog;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// UserView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : System.Windows.Controls.UserControl, IDisposable
    {
        #region プロパティ

        //MPEG-4ポートNo
        public int MPEG4Port
        {
            // The device check runs first, so for DeviceType_ASR500 the port reads as 0 even when
            // a control is hosted. That 0 differs from the -1 returned when windowsFormsHost1 has
            // no child, so the two cases stay distinguishable to a caller.
            get
            {
                if (DeviceType == DeviceType_ASR500) { return 0; }
                if (this.windowsFormsHost1.Child != null)
                {
                    // The hard cast requires the hosted child to be a UserPsapi. Any other control
                    // type makes this throw InvalidCastException instead of falling back to -1,
                    // and the same holds for every forwarding property in this file.
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MPEG4Port;
                }
                return -1;
            }
            // For DeviceType_ASR500, and whenever nothing is hosted, the write is dropped
            // silently. No error and no sentinel reach the caller, and the value is not stored
            // anywhere for later.
            set
            {
                if (DeviceType == DeviceType_ASR500) { return; }
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MPEG4Port = value;
                }
            }
        }
        //H.264ポートNo
        public int H264Port
        {
            // Same rule as MPEG4Port: a fixed 0 for DeviceType_ASR500, otherwise the hosted
            // UserPsapi's value, and -1 when windowsFormsHost1 is empty.
            get
            {
                if (DeviceType == DeviceType_ASR500) { return 0; }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264Port;
                }
                return -1;
            }
            // Ignored for DeviceType_ASR500 and when nothing is hosted, exactly like the MPEG4Port
            // setter.
            set
            {
                if (DeviceType == DeviceType_ASR500) { return; }
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264Port = value;
                }
            }
        }
        //マルチキャストアドレス
        public string MulticastAddr
        {
            // There is no device-type branch, so the address is read from the hosted UserPsapi for
            // every device type. null, not -1, signals that no control is hosted, because the
            // property is a string.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MulticastAddr;
                }
                return null;
            }
            // Unlike the port setters above, this write also reaches the hosted control for
            // DeviceType_ASR500.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MulticastAddr = value;
                }
            }
        }
        //MPEG-4解像度
        public int MPEG4Resolution
        {
            // For DeviceType_ASR500 the width never comes from the hosted UserPsapi, and this
            // branch returns in every case, so the windowsFormsHost1 path below is reached only
            // for other device types.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    // When getPlayIconState is 0, the monitor info is refreshed and used only if
                    // it describes this view's own window. In any other play state the width comes
                    // straight from userEvAPI without a refresh.
                    if (this.getPlayIconState == 0)
                    {
                        // The refresh runs before the handle comparison, so both the comparison
                        // and the width read see ASR500MonitorInfo as just updated rather than as
                        // an earlier call left it.
                        this.MonitorInfoUpdate();
                        // If the refreshed info carries the same handle as userEvAPI.Handle, its
                        // ResolutionWidth is returned. If it carries a different handle, this
                        // view's userEvAPI.ResolutionWidth is used instead.
                        if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                        {
                            return this.ASR500MonitorInfo.ResolutionWidth;
                        }
                        else
                        {
                            return this.userEvAPI.ResolutionWidth;
                        }
                    }
                    else
                    {
                        return this.userEvAPI.ResolutionWidth;
                    }
                }
                //解像度幅を取得する(MPEG-4)
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MPEG4Resolution;
                }
                return -1;
            }
            // The setter has no DeviceType_ASR500 branch and only reaches the hosted UserPsapi. On
            // that device, a value written here need not match what the getter later reports from
            // userEvAPI or ASR500MonitorInfo.
            set
            {
                //解像度幅をセットする(MPEG-4)
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MPEG4Resolution = value;
                }
            }
        }
        //H.264解像度
        public int H264Resolution
        {
            // The DeviceType_ASR500 branch is identical to MPEG4Resolution's, so on that device
            // the codec named by the property makes no difference and the same ResolutionWidth
            // source is returned.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.getPlayIconState == 0)
                    {
                        this.MonitorInfoUpdate();
                        if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                        {
                            return this.ASR500MonitorInfo.ResolutionWidth;
                        }
                        else
                        {
                            return this.userEvAPI.ResolutionWidth;
                        }
                    }
                    else
                    {
                        return this.userEvAPI.ResolutionWidth;
                    }
                }
                //解像度幅を取得する(H.264)
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264Resolution;
                }
                return -1;
            }
            // Like the MPEG-4 setter, this only reaches the hosted UserPsapi, whatever the device
            // type.
            set
            {
                //解像度幅をセットする(H.264)
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264Resolution = value;
                }
            }
        }
        //JPEG解像度
        public int JPEGResolution
        {
            // Unlike the MPEG-4 and H.264 getters, the DeviceType_ASR500 branch here first
            // requires a child in windowsFormsHost2.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    // Without a windowsFormsHost2 child, a DeviceType_ASR500 view returns -1 at
                    // once and never falls through to windowsFormsHost1, even if a control is
                    // hosted there.
                    if (this.windowsFormsHost2.Child != null)
                    {
                        if (this.getPlayIconState == 0)
                        {
                            // Refreshes ASR500MonitorInfo before the handle test, as in the other
                            // resolution getters.
                            this.MonitorInfoUpdate();
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.ResolutionWidth;
                            }
                            else
                            {
                                return this.userEvAPI.ResolutionWidth;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.ResolutionWidth;
                        }
                    }
                    else
                    {
                        return -1;
                    }
                }
                //解像度幅を取得する(JPEG)
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).JPEGResolution;
                }
                return -1;
            }
            set
            {
                //解像度幅をセットする(JPEG)
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).JPEGResolution = value;
                }
            }
        }
        //GetImageサイズ
        public int GetImageResolution
        {
            // The property is read-only, so the still-image width can only be observed. For
            // DeviceType_ASR500 it reports the same ResolutionWidth source as MPEG4Resolution and
            // does not check windowsFormsHost2.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.getPlayIconState == 0)
                    {
                        this.MonitorInfoUpdate();
                        if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                        {
                            return this.ASR500MonitorInfo.ResolutionWidth;
                        }
                        else
                        {
                            return this.userEvAPI.ResolutionWidth;
                        }
                    }
                    else
                    {
                        return this.userEvAPI.ResolutionWidth;
                    }
                }
                //静止画取得時の解像度幅を取得する
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).GetImageResolution;
                }
                return -1;
            }

        }
        //静止画取得画像横解像度
        public int ImageResolutionWidth
        {
            // This uses the same gate as JPEGResolution: a DeviceType_ASR500 view with an empty
            // windowsFormsHost2 gets -1 without consulting windowsFormsHost1. The property has no
            // setter.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        if (this.getPlayIconState == 0)
                        {
                            // The refresh must precede the handle comparison for it to judge the
                            // current monitor info.
                            this.MonitorInfoUpdate();
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.ResolutionWidth;
                            }
                            else
                            {
                                return this.userEvAPI.ResolutionWidth;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.ResolutionWidth;
                        }
                    }
                    else
                    {
                        return -1;
                    }
                }
                //静止画取得画像の横解像度を取得する
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).ImageResolutionWidth;
                }
                return -1;
            }

        }
        //静止画取得画像縦解像度
        public int ImageResolutionHeight
        {
            // Mirrors ImageResolutionWidth, but every DeviceType_ASR500 branch reads
            // ResolutionHeight. For example, a view whose refreshed monitor info matches its
            // handle returns ASR500MonitorInfo.ResolutionHeight, and otherwise
            // userEvAPI.ResolutionHeight.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        if (this.getPlayIconState == 0)
                        {
                            this.MonitorInfoUpdate();
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.ResolutionHeight;
                            }
                            else
                            {
                                return this.userEvAPI.ResolutionHeight;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.ResolutionHeight;
                        }
                    }
                    else
                    {
                        return -1;
                    }
                }
                //静止画取得画像の縦解像度を取得する
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).ImageResolutionHeight;
                }
                return -1;
            }
        }
        //ストリーム形式
        public int StreamFormat
        {
            get
            {
                // For DeviceType_ASR500 with a windowsFormsHost2 child, the format is fixed at 0
                // whatever was set. Without that child the code falls through to the hosted
                // UserPsapi, so the device type alone does not decide the result.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        return 0; //H.264
                    }
                }
                //ストリーム形式情報を取得する
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).StreamFormat;
                }
                return -1;
            }
            // The write only reaches the hosted UserPsapi. The fixed 0 reported above for
            // DeviceType_ASR500 is unaffected by it.
            set
            {
                //ストリーム形式情報を設定する
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).StreamFormat = value;
                }
            }
        }
        //マルチキャストモード(0:APL生成後すぐ 1:ビットレート0検出後 *V5.0.0*)
        public int MulticastAutoConf
        {
            // A plain pass-through, with -1 as the not-hosted value and no device-type handling in
            // either direction.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MulticastAutoConf;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MulticastAutoConf = value;
                }
            }
        }

        //低遅延モード
        public int FastLiveMode
        {
            // Backed by userEvAPI rather than the hosted UserPsapi, for every device type. -1
            // means userEvAPI is null, not that the mode is off.
            get
            {
                if (this.userEvAPI != null)
                {
                    return this.userEvAPI.FastLiveMode;
                }
                return -1;
            }
            // A write while userEvAPI is null is discarded. The value is not kept for a userEvAPI
            // created later, so callers have to set it again once userEvAPI exists.
            set
            {
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.FastLiveMode = value;
                }
            }
        }

        //Sleep時間
        public int SleepMilliseconds
        {
            // Follows the same userEvAPI-only pattern as FastLiveMode, with -1 when userEvAPI is
            // null.
            get
            {
                if (this.userEvAPI != null)
                {
                    return this.userEvAPI.SleepMilliseconds;
                }
                return -1;
            }
            // Discarded while userEvAPI is null, as with FastLiveMode.
            set
            {
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.SleepMilliseconds = value;
                }
            }
        }

        //自動低速モードのスキップ開始時間
        public int AutoLowRateModeTime
        {
            // Also userEvAPI-only. windowsFormsHost1 and the device type play no part.
            get
            {
                if (this.userEvAPI != null)
                {
                    return this.userEvAPI.AutoLowRateModeTime;
                }
                return -1;
            }
            set
            {
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.AutoLowRateModeTime = value;
                }
            }
        }

        //逆転再生時のタイマー時間
        public int SetFrameFullrateTimerIntervalReversePlay
        {
            // Also userEvAPI-only. The getter returns -1 and the setter does nothing while
            // userEvAPI is null.
            get
            {
                if (this.userEvAPI != null)
                {
                    return this.userEvAPI.SetFrameFullrateTimerIntervalReversePlay;
                }
                return -1;
            }
            set
            {
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.SetFrameFullrateTimerIntervalReversePlay = value;
                }
            }
        }

        //FastPlayMode
        public int FastPlayMode
        {
            // The getter never consults userEvAPI. A view served only through windowsFormsHost2
            // therefore reads -1 here, even though the setter below updates userEvAPI.
            get
            {
                //PlayMode取得
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).FastPlayMode;
                }
                return -1;
            }
            // Writes fan out to two independent targets: the hosted UserPsapi and userEvAPI.
            // Either, both or neither may receive the value, depending on which host has a child.
            set
            {
                //FastPlayModeセット
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).FastPlayMode = value;
                }
                // The gate is windowsFormsHost2.Child rather than userEvAPI itself. This branch
                // needs userEvAPI to be non-null whenever windowsFormsHost2 hosts a child.
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.FastPlayMode = value;
                }
            }
        }

        //転送間隔調整モード(0:転送間隔調整モードOFF 1:転送間隔調整モードON)
        public int TransIntervalMode
        {
            // Returns 0, which the property comment defines as OFF, rather than -1 when nothing is
            // hosted. An empty view therefore reads as mode OFF.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).TransIntervalMode;
                }
                return 0;
            }
            // Ignored for DeviceType_ASR500. The getter has no such branch and still reads the
            // hosted control on that device.
            set
            {
                if (DeviceType == DeviceType_ASR500) { return; }
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).TransIntervalMode = value;
                }
            }
        }

        //デコードバッファ数
        public int DecBufferNum
        {
            // 0, not -1, is the not-hosted result for the buffer count.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DecBufferNum;
                }
                return 0;
            }
            // Same DeviceType_ASR500 guard as TransIntervalMode: the write is skipped even if a
            // control is hosted in windowsFormsHost1.
            set
            {
                if (DeviceType == DeviceType_ASR500) { return; }
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DecBufferNum = value;
                }
            }
        }

        //ストリーム数(1:Primary 2:Secondary)
        public int StreamNumber
        {
            get
            {
                // For DeviceType_ASR500 with a windowsFormsHost2 child, the result is fixed at 1,
                // so writing the property does not change what this getter reports on that device.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        return 1;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).StreamNumber;
                }
                return -1;
            }
            // Only the hosted UserPsapi receives the value. No device-type check and no userEvAPI
            // counterpart exist here.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).StreamNumber = value;
                }
            }
        }

        //fpsカウント数
        public int TransFrameRate
        {
            get
            {
                // For DeviceType_ASR500 with a windowsFormsHost2 child, the count is fixed at 0.
                // No figure is read from userEvAPI.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        return 0;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).TransFrameRate;
                }
                return -1;
            }
            // Pass-through to the hosted UserPsapi only.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).TransFrameRate = value;
                }
            }
        }

        //デジタルズーム倍率(1-10:拡大率)
        public int DigitalZoom
        {
            get
            {
                // Fixed at 10, the top of the 1-10 range in the property comment, for
                // DeviceType_ASR500 when windowsFormsHost2 holds a child. The setter below only
                // reaches the hosted UserPsapi, so it cannot change this value.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        return 10;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DigitalZoom;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DigitalZoom = value;
                }
            }
        }

        //録画飛び画像Clear:1 クリアしない:0
        public int SkipRecordGap
        {
            // The getter reads only the hosted UserPsapi, in the 0/1 encoding of the property
            // comment.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).SkipRecordGap;
                }
                return -1;
            }
            // The hosted control receives the value unchanged. userEvAPI receives a translated
            // form, and only when windowsFormsHost2 hosts a child.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).SkipRecordGap = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    // userEvAPI uses a different encoding: 1 becomes -1 and anything else becomes
                    // 0. For example, 1 gives -1, 0 gives 0 and 2 gives 0.
                    this.userEvAPI.SkipRecordGap = (value == 1 ? -1 : 0);
                    // GapClearImage is reset to 0 on every write through this branch, whatever
                    // value was passed.
                    this.userEvAPI.GapClearImage = 0;
                }
            }
        }

        //マルチ画面時の接続ロジック切替(0:「映像ポート取得」単位に接続 1:「分割画面切替」単位に接続)
        public string MultiScreenChannel
        {
            // Returns null rather than -1 when nothing is hosted, because the property is a
            // string.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MultiScreenChannel;
                }
                return null;
            }
            set
            {
                // For DeviceType_ASR500 the write is skipped only while userEvAPI exists. If
                // userEvAPI is null, execution falls through and the value reaches the hosted
                // UserPsapi as for any other device.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.userEvAPI != null)
                    {
                        return;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MultiScreenChannel = value;
                }
            }
        }

        //再生状態取得フラグ
        public int OnPlayStatusEnable
        {
            // The getter reads only the hosted UserPsapi, so the mirrored userEvAPI flag is never
            // reported back.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).OnPlayStatusEnable;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).OnPlayStatusEnable = value;
                }
                // The flag is mirrored to userEvAPI under a different name, PSAPIPlayStatusEnable,
                // when windowsFormsHost2 hosts a child.
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.PSAPIPlayStatusEnable = value;
                }
            }
        }

        //録画状態取得フラグ
        public int OnRecordStatusEnable
        {
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).OnRecordStatusEnable;
                }
                return -1;
            }
            // Mirrored the same way as OnPlayStatusEnable, this time into
            // userEvAPI.RecordStatusEnable.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).OnRecordStatusEnable = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.RecordStatusEnable = value;
                }
            }
        }

        //フレーム画像情報取得フラグ
        public int OnImageRefreshEnable
        {
            // Unlike the play and record status flags, this flag is not mirrored to userEvAPI. It
            // lives only in the hosted UserPsapi.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).OnImageRefreshEnable;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).OnImageRefreshEnable = value;
                }
            }
        }

        //音声受信フラグ(0:受信停止 1:受信)
        public int AudioRcvEnable
        {
            get
            {
                // For DeviceType_ASR500 the answer comes only from userEvAPI, with -1 when
                // userEvAPI is null. windowsFormsHost1 is never consulted on that device.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.userEvAPI != null)
                    {
                        return this.userEvAPI.AudioRcvEnable;
                    }
                    else
                    {
                        return -1;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioRcvEnable;
                }
                return -1;
            }
            // Both back ends receive the value. The gates are null checks on the hosted child and
            // on userEvAPI, not the device type, so a view of another device type that has
            // userEvAPI updates it too.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioRcvEnable = value;
                }
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.AudioRcvEnable = value;
                }
            }
        }

        //音声受信音量(0-127:音量大-音量小)
        public int AudioRcvVolume
        {
            // userEvAPI names this quantity Volume. The 0-127 range of the property comment is
            // passed through without clamping.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.userEvAPI != null)
                    {
                        return this.userEvAPI.Volume;
                    }
                    else
                    {
                        return -1;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioRcvVolume;
                }
                return -1;
            }
            // Writes go to both back ends under their own null checks. No range check is made, so
            // values outside 0-127 are forwarded unchanged.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioRcvVolume = value;
                }
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.Volume = value;
                }
            }
        }

        //音声受信時のMute切り替え(0:Mute無効 1:Mute有効)
        public int AudioRcvMute
        {
            // userEvAPI names this quantity Mute. As with the other receive-audio getters,
            // DeviceType_ASR500 never falls back to the hosted control.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.userEvAPI != null)
                    {
                        return this.userEvAPI.Mute;
                    }
                    else
                    {
                        return -1;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioRcvMute;
                }
                return -1;
            }
            // Updates both back ends first, so that any _evMute handler raised afterwards sees the
            // new value.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioRcvMute = value;
                }
                if (this.userEvAPI != null)
                {
                    this.userEvAPI.Mute = value;
                }
                // Only for DeviceType_ASR500 with viewNum 0 is _evMute raised. The
                // null-conditional call does nothing when no handler is attached, and other view
                // numbers update their back ends without raising it.
                if (DeviceType == DeviceType_ASR500 && this.viewNum == 0)
                {
                    this._evMute?.Invoke(this, new EventArgs());
                }
            }
        }

        //音声送信音量(0-127:音量大-音量小)
        public int AudioSendVolume
        {
            // Send-side audio has no userEvAPI counterpart. Both send properties only pass through
            // to the hosted UserPsapi.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioSendVolume;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioSendVolume = value;
                }
            }
        }

        //音声送信時のMute切り替え(0:Mute無効 1:Mute有効)
        public int AudioSendMute
        {
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioSendMute;
                }
                return -1;
            }
            // Pass-through only, with no device-type or userEvAPI handling.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).AudioSendMute = value;
                }
            }
        }
        //イベントマネージャ対応ここから
        //マウスアップ受付有無
        public int MouseUpEnable
        {
            // The getter reads only the hosted UserPsapi. With just windowsFormsHost2 in use it
            // returns -1, even after a value was written to userEvAPI.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseUpEnable;
                }
                return -1;
            }
            // Like the other mouse-input flags below, the value goes to the hosted UserPsapi and
            // also to userEvAPI when windowsFormsHost2 hosts a child.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseUpEnable = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.MouseUpEnable = value;
                }
            }
        }

        //マウスダウン受付有無
        public int MouseDownEnable
        {
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseDownEnable;
                }
                return -1;
            }
            // Same dual write as MouseUpEnable, gated independently per host.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseDownEnable = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.MouseDownEnable = value;
                }
            }
        }

        //マウスホイール受付有無
        public int MouseWheelEnable
        {
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseWheelEnable;
                }
                return -1;
            }
            // Same dual write. The userEvAPI write depends on windowsFormsHost2.Child, not on
            // DeviceType.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseWheelEnable = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.MouseWheelEnable = value;
                }
            }
        }

        //ダブルクリック受付有無
        public int DblClickEnable
        {
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DblClickEnable;
                }
                return -1;
            }
            // userEvAPI spells this member DblclickEnable, with a lowercase c.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DblClickEnable = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.DblclickEnable = value;
                }
            }
        }

        //マウスムーブ受付有無
        public int MouseMoveEnable
        {
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseMoveEnable;
                }
                return -1;
            }
            // Same dual write as the other mouse flags.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).MouseMoveEnable = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.MouseMoveEnable = value;
                }
            }
        }

        //デコード解像度取得モード (0:Capture_In_Pixel,1:Alloc_In_Pixel) 
        public int DecResolutionMode
        {
            // A plain pass-through, with -1 when nothing is hosted.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DecResolutionMode;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DecResolutionMode = value;
                }
            }
        }

        //表示先の画像描画基点位置の左右情報
        public int PicturePosTopX
        {
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        // Uses the same handle test as the resolution getters, but without calling
                        // MonitorInfoUpdate first. ASR500MonitorInfo is therefore used as it stood
                        // after its last refresh.
                        if (this.getPlayIconState == 0)
                        {
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.PicturePosTopX;
                            }
                            else
                            {
                                return this.userEvAPI.PicturePosTopX;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.PicturePosTopX;
                        }
                    }
                }
                // Reached for other device types, and also for DeviceType_ASR500 when
                // windowsFormsHost2 is empty.
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).PicturePosTopX;
                }
                // 0 when nothing is hosted, so the default top-left corner is the origin of the
                // host area.
                return 0;
            }
        }

        //表示先の画像描画基点位置の上下情報
        public int PicturePosTopY
        {
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        // No refresh here either. The handle comparison uses whatever
                        // ASR500MonitorInfo last held.
                        if (this.getPlayIconState == 0)
                        {
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.PicturePosTopY;
                            }
                            else
                            {
                                return this.userEvAPI.PicturePosTopY;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.PicturePosTopY;
                        }
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).PicturePosTopY;
                }
                // 0 when nothing is hosted, paired with PicturePosTopX's 0 to form the origin.
                return 0;
            }
        }

        //表示先の画像描画基点位置の右左情報
        public int PicturePosBottomX
        {
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        // Same refresh-free handle test as the top-left getters.
                        if (this.getPlayIconState == 0)
                        {
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.PicturePosBottomX;
                            }
                            else
                            {
                                return this.userEvAPI.PicturePosBottomX;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.PicturePosBottomX;
                        }
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).PicturePosBottomX;
                }
                // Falls back to the host's laid-out width truncated to int, so 639.6 becomes 639.
                // With TopX at 0, an empty view reports its whole host area as the drawing
                // rectangle.
                return (int)this.windowsFormsHost1.ActualWidth;
            }
        }

        //表示先の画像描画基点位置の下上情報
        public int PicturePosBottomY
        {
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        if (this.getPlayIconState == 0)
                        {
                            if (this.ASR500MonitorInfo.WindowHandle == this.userEvAPI.Handle)
                            {
                                return this.ASR500MonitorInfo.PicturePosBottomY;
                            }
                            else
                            {
                                return this.userEvAPI.PicturePosBottomY;
                            }
                        }
                        else
                        {
                            return this.userEvAPI.PicturePosBottomY;
                        }
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).PicturePosBottomY;
                }
                // Falls back to the host's laid-out height truncated toward zero. This completes
                // the full-host rectangle used when nothing is hosted.
                return (int)this.windowsFormsHost1.ActualHeight;
            }
        }

        //キャプチャフィットの設定値
        public int PictureFitMode
        {
            get
            {
                // For DeviceType_ASR500 the value comes only from userEvAPI. It is -1 when
                // windowsFormsHost2 is empty, and windowsFormsHost1 is not consulted.
                if (DeviceType == DeviceType_ASR500)
                {
                    if (this.windowsFormsHost2.Child != null)
                    {
                        return this.userEvAPI.PictureFitMode;
                    }
                    else
                    {
                        return -1;
                    }
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).PictureFitMode;
                }
                return -1;
            }
            // Written to both back ends, each behind its own host check. The windowsFormsHost2
            // branch needs userEvAPI to be set.
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).PictureFitMode = value;
                }
                if (this.windowsFormsHost2.Child != null)
                {
                    this.userEvAPI.PictureFitMode = value;
                }
            }
        }

        //インターネット回線モード(0:通常回線 1:低回線)
        public int InternetMode
        {
            // A plain pass-through, using the 0/1 encoding in the property comment.
            get
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).InternetMode;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).InternetMode = value;
                }
            }
        }

        //H264デコード方式(0～255) 0:HW 1～255:SWマルチスレッド HWとSWの切替え
        public int H264DecType
        {
            // Reports -1 for DeviceType_ASR500 even if a control is hosted. The setter still
            // writes to a hosted UserPsapi whatever the device type.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    return -1;
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264DecType;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264DecType = value;
                }
            }
        }

        //画像途切れ表示モード(0:前動画表示モード 1:通常表示モード)
        public int DispMode
        {
            // Same pattern as H264DecType: -1 for DeviceType_ASR500, a pass-through otherwise, and
            // a setter with no device check.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    return -1;
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DispMode;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).DispMode = value;
                }
            }
        }

        //H264 Colorレンジ拡張有効/無効設定(0:无効 1:有效) (V5.6.1.00)
        public int H264ColorRangeMode
        {
            // Same pattern as H264DecType, so on DeviceType_ASR500 a written value is not reported
            // back.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    return -1;
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264ColorRangeMode;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).H264ColorRangeMode = value;
                }
            }
        }
        //イベントマネージャ対応ここまで

        //資源削減モード
        public int ResourceReductionMode
        {
            // Same pattern again: the getter masks DeviceType_ASR500 with -1 while the setter
            // forwards unconditionally.
            get
            {
                if (DeviceType == DeviceType_ASR500)
                {
                    return -1;
                }
                if (this.windowsFormsHost1.Child != null)
                {
                    return ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).ResourceReductionMode;
                }
                return -1;
            }
            set
            {
                if (this.windowsFormsHost1.Child != null)
                {
                    ((ASM970.Lib.ipropsapi.UserPsapi)this.windowsFormsHost1.Child).ResourceReductionMode = value;
                }
            }
        }

        //画像の表示横幅
        public double ImageWidth
        {
            // Returns the host's WPF layout width as a double, in device-independent units,
            // without asking either back end. It is 0 before the host has been laid out.
            get
            {
                return this.windowsFormsHost1.ActualWidth;
            }
        }

        //画像の表示縦幅
        public double ImageHeight
        {
            // The layout height counterpart of ImageWidth, also 0 before layout.
            get
            {
                return this.windowsFormsHost1.ActualHeight;
            }
        }

        //SetDisplayToMpeg4Port()呼出時のみTrueとする（表示中画像の描画先再設定に使用）
        public bool SettingDisp
        {
            // A plain wrapper over _SettingDisp with no logic. Whatever sets it is what keeps the
            // rule stated in the comment above.
            get
            {
                return this._SettingDisp;
            }
            set
            {
                this._SettingDisp = value;
            }
        }

        //キャプチャストップ時に黒背景表示用にセットする
        public bool SettingBlackDisp
        {
            // A plain wrapper over _SettingBlackDisp, with no side effects on the display.
            get
            {
                return this._SettingBlackDisp;
            }
            set
            {
                this._SettingBlackDisp = value;
            }
        }
        /// <summary>
        /// Reads and writes AlarmBorder's Visibility directly with no dispatcher check. Unlike
        /// ErrorMarkVisible below, it must therefore be used from the UI thread.
        /// </summary>
        public System.Windows.Visibility AlarmBorderVisible
        {
            get
            {
                return this.AlarmBorder.Visibility;
            }
            set
            {
                this.AlarmBorder.Visibility = value;
            }
        }

        /// <summary>
        /// A plain wrapper over _CH, with no validation or range check.
        /// </summary>
        public int DispCH
        {
            get
            {
                return this._CH;
            }
            set
            {
                this._CH = value;
            }
        }

        /// <summary>
        /// A plain wrapper over _Connect. Setting it triggers no connection activity here.
        /// </summary>
        public bool ConnectFlg
        {
            get
            {
                return this._Connect;
            }
            set
            {
                this._Connect = value;
            }
        }

        /// <summary>
        /// An auto-property that no code here ties to ConnectFlg. It changes only when assigned
        /// directly.
        /// </summary>
        public bool BeforeConnectFlg { get; set; }

        /// <summary>
        /// A plain wrapper over _SelectState, with no validation.
        /// </summary>
        public int SelectState
        {
            get
            {
                return this._SelectState;
            }
            set
            {
                this._SelectState = value;
            }
        }

        /// <summary>
        /// Reads the title bar's PlayStatus on every access. A value of 0 is what makes the
        /// resolution and position getters consult ASR500MonitorInfo.
        /// </summary>
        public int getPlayIconState
        {
            get
            {
                return this.UsrViewTitle.PlayStatus;
            }

        }

        /// <summary>
        /// Read-only, passed through from the title bar's PlayStep each time.
        /// </summary>
        public int getPlayStep
        {
            get
            {
                return this.UsrViewTitle.PlayStep;
            }

        }

        /// <summary>
        /// This is the pixel height of the screen that Windows Forms associates with the hosted
        /// control, not the height of this view. It depends on windowsFormsHost1 having a child.
        /// </summary>
        public int DisplayHeight
        {
            get
            {
                return System.Windows.Forms.Screen.GetBounds(this.windowsFormsHost1.Child).Height;
            }
        }

        /// <summary>
        /// Uses Screen.FromControl(...).Bounds rather than Screen.GetBounds. Both resolve the
        /// screen holding the hosted control, so the width and height describe one display.
        /// </summary>
        public int DisplayWidth
        {
            get
            {
                return System.Windows.Forms.Screen.FromControl(this.windowsFormsHost1.Child).Bounds.Width;
            }
        }

        public System.Windows.Visibility ErrorMarkVisible
        {
            get
            {
                return this.UsrViewTitle.ErrorMark_Visible;
            }
            set
            {
                // On the dispatcher thread the value is applied directly and the setter returns.
                // From any other thread the assignment is marshaled below.
                if (this.Dispatcher.CheckAccess())
                {
                    this.UsrViewTitle.ErrorMark_Visible = value;
                    return;
                }
                // The delegate captures value, so the UI thread applies exactly the argument
                // passed to this setter.
                Action ac = delegate () { this.UsrViewTitle.ErrorMark_Visible = value; };
                // Dispatcher.Invoke is synchronous: the calling thread blocks until the UI thread
                // runs the delegate at Render priority. The mark is therefore updated before the
                // setter returns.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, ac);
            }
        }

        public System.Windows.Visibility AudioRcvMarkVisible
        {
            get
            {
                return this.UsrViewTitle.AudioRcvMark_Visible;
            }
            set
            {
                // Checks the title bar's own Dispatcher rather than this control's, and marshals
                // through that same dispatcher.
                if (this.UsrViewTitle.Dispatcher.CheckAccess())
                {
                    this.UsrViewTitle.AudioRcvMark_Visible = value;
                    return;
                }
                Action ac = delegate () { this.UsrViewTitle.AudioRcvMark_Visible = value; };
                // Synchronous at Render priority, as in ErrorMarkVisible, so the caller waits for
                // the UI thread.
                this.UsrViewTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, ac);
            }
        }

        #endregion
    }
}
