/*
 * Part of the UserView control that updates the image window's title overlay (frame time text,
 * play icon, sync mark), picks the multicast and internet mode for the view, reads per-channel
 * audio capability strings, and hides privacy-mask and zoom boxes through BoxOperation. Calls that
 * touch overlay elements check the dispatcher and, from other threads, run synchronously at Render
 * priority. Face handling runs in order: FaceDetectInitialize builds the collections, timer and
 * stopwatch; FaceDetect draws boxes and keeps results in _colDetectResult; GetSelectedFaceInfo
 * hit-tests a point against them; tmrFaceTrack_Tick tracks until the duration elapses;
 * ClearFaceFrame hides the boxes and disposes the results.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using ASM970.Lib;
using ASM970.Lib.Common;
using ASM970.monitor.InformationBar;
using ASM970.monitor.WriteLog;
using ASM970.Lib.XML;
using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.ipropsapi;
using ASM970.Lib.WriteLog;

using Microsoft.Win32;
using System.Windows.Resources;
using System.Windows.Interop;
using Lib_FaceTracking;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// UserView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserView : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// ユーザ画面にてマルチキャスト＆モデル対応情報から取得したMulticastAutoを適用する
        /// </summary>
        public void setMulticastAutoStartAndInetMode()
        {
            // When Model is empty nothing is changed, so neither MulticastAutoConf nor
            // InternetMode is touched.
            if (!string.IsNullOrEmpty(Model))
            {
                // For viewNum 0, MulticastAutoConf is not reset here, so the internet-mode choice
                // below uses whatever value it already held.
                if (viewNum != 0)
                {
                    MulticastAutoConf = (int)MulticastAutoType.NONE;        //初期化

                    //マルチキャスト＆モデル対応情報からProperty情報を取得
                    if (m_MultiCastAutoStart.MultiCastAS > 0)   //StreamNumがマルチキャストONのstreamに含まれる場合のみ処理を行う
                    {
                        // Only streams 1 to 4 map to a bit of the stream masks; any other
                        // StreamNumber leaves MulticastAutoConf at NONE.
                        switch (StreamNumber)   //StreamNumber(1から始まる配信番号)ごとの処理に分ける
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                                //該当のストリームがマルチキャストの場合
                                if ((m_MultiCastAutoStart.MultiCastAS & (int)Math.Pow(2, StreamNumber - 1)) != 0)
                                {
                                    // Bit StreamNumber-1 of MultiCastAS marks the stream as
                                    // multicast: for StreamNumber 3 the mask is 4, so a
                                    // MultiCastAS of 5 (binary 101) passes. The keys are then
                                    // scanned for one whose text contains Model, and the same bit
                                    // is tested in that key's value.
                                    foreach (string lKey in m_MultiCastAutoStart.IPROSUPPORT.Keys)
                                    {
                                        if (!string.IsNullOrEmpty(lKey) && lKey.Contains(Model))    //ユーザ画面とCGIのモデルが対応
                                        {
                                            //該当のストリームがマルチキャストで、IP POLLING＆iPROS対応の場合
                                            if ((m_MultiCastAutoStart.IPROSUPPORT[lKey] & (int)Math.Pow(2, StreamNumber - 1)) != 0)
                                            {
                                                // A checkUniMultiMode result of 1 selects the
                                                // polling variant; any other result selects the
                                                // iPROS variant.
                                                if (checkUniMultiMode() == 1)
                                                {
                                                    //マルチキャスト＆IP POLLING＆自動起動でMulticastAutoを2にする
                                                    MulticastAutoConf = (int)MulticastAutoType.ENABLE_WITH_POLLING;
                                                }
                                                else
                                                {
                                                    //マルチキャスト＆iPROS＆自動起動でMulticastAutoを3にする
                                                    MulticastAutoConf = (int)MulticastAutoType.ENABLE_WITH_IPROS;
                                                }
                                                // 操作履歴を出力
                                                lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString() + " MulticastAutoConf [" + MulticastAutoConf.ToString() + "]", LogLevel.DEBUG);
                                                // Leaves the foreach at the first matching key; the
                                                // break after the loop then ends the switch case.
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                //マルチキャスト＆自動起動ではない場合のみインターネットモードを再設定する
                if (MulticastAutoConf != ((int)MulticastAutoType.ENABLE_WITH_IPROS) &&
                    MulticastAutoConf != ((int)MulticastAutoType.ENABLE_WITH_POLLING))
                {
                    // The configured INetMode is applied only when neither auto-start variant was
                    // chosen; otherwise the else branch forces InternetMode to 0.
                    InternetMode = INetMode;

                    // 操作履歴を出力
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString() + " InternetMode [" + InternetMode.ToString() + "]", LogLevel.DEBUG);
                }
                else
                {
                    // 強制低遅延モードにする
                    InternetMode = 0;
                    // 操作履歴を出力
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString() + " InternetMode [" + InternetMode.ToString() + "]", LogLevel.DEBUG);
                }
            }
        }

        private void playtimer_Tick(Object sender, EventArgs e)
        {
            // Each play timer tick refreshes the displayed frame time.
            setPlayTime();
        }

        /// <summary>
        /// 現在のフレーム時刻を表示用の文字列にして
        /// 表示エリアにセットする
        /// </summary>
        private void setPlayTime()
        {
            // GetFrameTimeLocal supplies both the time text and the summer-time flag, which
            // chgDateTime uses to put a '*' before the time.
            string str;

            //現在時刻文字列をロードする
            str = chgDateTime(GetFrameTimeLocal(out bool summertime), summertime);

            //時刻文字列をセットする
            NowTime(str);
        }

        /// <summary>
        /// MJpeg処理時にサーバ時刻文字列から表示用の時刻文字列を生成する
        /// yyyy/MM/dd HH:mm:ss形式の時刻文字列をset_dayformatとset_timeformatの指定形式に変換する
        /// ただし、yyyy/MM/dd HH:mm:ss形式を解析できなかった場合は変換しない
        /// </summary>
        /// <param name="str">yyyy/MM/dd HH:mm:ss形式時刻文字列</param>
        /// <returns>set_dayformatとset_timeformatの指定形式に変換された時刻文字列</returns>
        private string chgDateTime(string str,bool summertime)
        {
            // Returns the input unchanged when it is null or empty, and a single space when any
            // step throws, such as a missing time part or an unparsable string.
            string ret;
            try
            {
                if (!string.IsNullOrEmpty(str))
                {
                    DateTime dt = new DateTime();

                    // The input is expected as a date and a time separated by one space; Dt_Tm[0]
                    // is the date and Dt_Tm[1] the time.
                    string[] Dt_Tm = str.Split(' ');

                    DateTimeFormatInfo DatetimeInfo = DateTimeFormatInfo.CurrentInfo;

                    // Wherever the current culture's separators differ from the invariant '/' and
                    // ':', they are replaced before parsing.
                    if (DatetimeInfo.DateSeparator != DateTimeFormatInfo.InvariantInfo.DateSeparator)
                    {
                        Dt_Tm[0] = Dt_Tm[0].Replace(DatetimeInfo.DateSeparator, DateTimeFormatInfo.InvariantInfo.DateSeparator);
                    }
                    if (DatetimeInfo.TimeSeparator != DateTimeFormatInfo.InvariantInfo.TimeSeparator)
                    {
                        Dt_Tm[1] = Dt_Tm[1].Replace(DatetimeInfo.TimeSeparator, DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                    }

                    str = string.Join(" ", Dt_Tm);
                    Dt_Tm = null;

                    // DateTime.Parse uses the current culture; a FormatException here falls to the
                    // catch and yields a single space.
                    dt = DateTime.Parse(str);
                    // m_DayFormat 0 to 4 picks the date order, with MMM giving the abbreviated
                    // month name of m_CaltureName; any other value leaves ymdstr null, which
                    // concatenates as an empty string.
                    string ymdstr = null;
                    //to yyyyMMdd
                    switch (m_DayFormat)
                    {
                        case 0:
                            ymdstr = dt.Date.ToString("dd/MM/yyyy", new System.Globalization.CultureInfo(m_CaltureName));
                            break;
                        case 1:
                            ymdstr = dt.Date.ToString("dd/MMM/yyyy", new System.Globalization.CultureInfo(m_CaltureName));
                            break;
                        case 2:
                            ymdstr = dt.Date.ToString("MM/dd/yyyy", new System.Globalization.CultureInfo(m_CaltureName));
                            break;
                        case 3:
                            ymdstr = dt.Date.ToString("MMM/dd/yyyy", new System.Globalization.CultureInfo(m_CaltureName));
                            break;
                        case 4:
                            ymdstr = dt.Date.ToString("yyyy/MM/dd", new System.Globalization.CultureInfo(m_CaltureName));
                            break;
                    }
                    // m_TimeFormat 0 gives 24-hour time and 1 gives 12-hour time with
                    // m_CaltureName's AM/PM designator, so 14:07:09 becomes 02:07:09 followed by
                    // that designator; any other value leaves the time part empty.
                    string hmsstr = null;
                    //to HHmmss
                    switch (m_TimeFormat)
                    {
                        case 0: hmsstr = dt.ToString("HH:mm:ss", new System.Globalization.CultureInfo(m_CaltureName)); break;
                        case 1: hmsstr = dt.ToString("hh:mm:ss tt", new System.Globalization.CultureInfo(m_CaltureName)); break;
                    }

                    // Summer time puts '*' directly before the time, giving 'date *time', so the
                    // space split below still finds the date at index 0 and the time at index 1.
                    if (summertime)
                    {
                        ret = ymdstr + " *" + hmsstr;
                    }
                    else
                    {
                        ret = ymdstr + " " + hmsstr;
                    }

                    // In .NET custom format strings '/' and ':' are replaced by the formatting
                    // culture's separators, so the output is turned back to '/' and ':' wherever
                    // the current culture's separators differ. A 12-hour result splits into three
                    // parts, and the join restores the designator after its space.
                    string[] YmdHms = ret.Split(' ');

                    if (DatetimeInfo.TimeSeparator != DateTimeFormatInfo.InvariantInfo.TimeSeparator)
                    {
                        YmdHms[1] = YmdHms[1].Replace(DatetimeInfo.TimeSeparator, DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                    }
                    if (DatetimeInfo.DateSeparator != DateTimeFormatInfo.InvariantInfo.DateSeparator)
                    {
                        YmdHms[0] = YmdHms[0].Replace(DatetimeInfo.DateSeparator, DateTimeFormatInfo.InvariantInfo.DateSeparator);
                    }

                    ret = string.Join(" ", YmdHms);
                    YmdHms = null;
                }
                else
                {
                    // Null or empty input is passed back as is.
                    ret = str;
                }
            }
            catch
            {
                ret = " ";
            }
            return ret;
        }

        /// <summary>
        /// MJpeg処理時の時刻文字列を表示用に加工した時刻文字列を
        /// [ユーザ画面_画像ウィンドウ]表示エリアにセットする
        /// </summary>
        /// <param name="str">表示用時刻文字列</param>
        private void NowTime(string str)
        {
            // Label の設定
            UsrViewTitle.strTimeDate = str;
        }

        //JPEG時は常時ONで表示している、MJepg時ON/OFFを切り変える為追加
        //MJepg 再生時の時刻表示
        /// <summary>
        /// MJpeg処理時の時刻文字列を表示用に加工した時刻文字列を返却する
        /// </summary>
        /// <returns>表示用時刻時刻文字列</returns>
        public string getNowTime { get { return UsrViewTitle.strTimeDate; } }

        /// <summary>
        /// [ユーザ画面_画像ウィンドウ]MJpegの再生時刻の表示のON/OFFを切り替える
        /// </summary>
        /// <param name="Enabled">ON/OFF</param>
        public void playTimerEnabled(bool Enabled)
        {
            // Both branches do the same work; off the UI thread the action runs through
            // Dispatcher.Invoke, which blocks the caller until the overlay and timer are updated.
            if (this.Dispatcher.CheckAccess())
            {
                if (Enabled)
                {
                    // The time is set before the label is shown, so it does not display stale text
                    // until the first tick.
                    setPlayTime();
                    UsrViewTitle.strTimeDate_Visible = Visibility.Visible;
                    playtimer.Start();
                }
                else
                {
                    UsrViewTitle.strTimeDate_Visible = Visibility.Hidden;
                    playtimer.Stop();
                }
            }
            else
            {
                Action act = () =>
                {
                    if (Enabled)
                    {
                        setPlayTime();
                        UsrViewTitle.strTimeDate_Visible = Visibility.Visible;
                        playtimer.Start();
                    }
                    else
                    {
                        UsrViewTitle.strTimeDate_Visible = Visibility.Hidden;
                        playtimer.Stop();
                    }
                };
                this.Dispatcher.Invoke
                (System.Windows.Threading.DispatcherPriority.Render
                , act);
            }
        }

        /// <summary>
        /// START STOP PAUSE NOWLOADINGのアイコンを切り替える
        /// </summary>
        /// <param name="state">切り替え定数</param>
        /// <param name="step">切り替え定数がコマ送りの場合、1:次方向 0:前方向</param>
        public void setPlayIconState(int state, int step)
        {
            // Access is checked on UsrViewTitle's dispatcher because the icon belongs to that
            // element.
            if (this.UsrViewTitle.Dispatcher.CheckAccess())
            {
                // A request equal to the current PlayStatus is ignored, except START and STOP,
                // which are always passed to setPlayState even when already shown.
                if (state != (int)PlayIconState.START && state != (int)PlayIconState.STOP && state == this.UsrViewTitle.PlayStatus)
                {
                    return;
                }
                
                this.UsrViewTitle.setPlayState(state, step);
            }
            else
            {
                Action act = () =>
                    {
                        if (state != (int)PlayIconState.START && state != (int)PlayIconState.STOP && state == this.UsrViewTitle.PlayStatus)
                        {
                            return;
                        }
                        
                        this.UsrViewTitle.setPlayState(state, step);
                    };
                this.UsrViewTitle.Dispatcher.Invoke
                (System.Windows.Threading.DispatcherPriority.Render
                , act);
            }
        }

        /// <summary>
        /// 100ms後に再生確認を行うタイマースタート
        /// </summary>
        public void setPlayConfirmStart()
        {
            // The tick handler stops the timer again, so each call here produces exactly one
            // confirmation.
            playConfirmTimer.Start();
        }

        /// <summary>
        /// 再生開始時に、100ms後に再生状態のチェックタイマータイムアップイベント
        /// ステータスウィンドウの再生処理呼出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playConfirmTimer_Tick(Object sender, EventArgs e)
        {
            var timer = sender as System.Windows.Threading.DispatcherTimer;
            if (timer != null)
            {
                // Stopping first makes the timer one-shot; setPlayConfirmStart must start it again
                // for another check.
                timer.Stop();

                // The play status is read at tick time and handed to MyPlayStatusConfirm
                // subscribers; with no subscribers the value is discarded.
                int nStatus = GetPlayStatus;
                // 再生ボタンのイベントハンドラ
                if (MyPlayStatusConfirm != null)
                {
                    MyPlayStatusConfirm(this, nStatus);
                }
            }
        }

        /// <summary>
        /// RSシンクアイコン表示/非表示取得
        /// </summary>
        public Visibility getSyncMarkVisible { get { return UsrViewTitle.Sync_Mark_Visible; } }

        /// <summary>
        /// RSシンクアイコン表示/非表示
        /// </summary>
        public void setSyncMarkVisible(Visibility Visible)
        {
            // Logged on the calling thread, before the value is marshalled to the title element.
            lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum.ToString()
               + " setSyncMarkVisible"
               + " Visible[" + Visible + "]", LogLevel.DEBUG);

            if (UsrViewTitle.Dispatcher.CheckAccess())
            {
                UsrViewTitle.Sync_Mark_Visible = Visible;
            }
            else
            {
                Action act = () =>
                {
                    UsrViewTitle.Sync_Mark_Visible = Visible;
                };
                UsrViewTitle.Dispatcher.Invoke
                (System.Windows.Threading.DispatcherPriority.Render
                , act);
            }

        }

        /// <summary>
        /// チャンネルごとのオーディオ受信状態を返却
        /// false:オーディオ非対応
        /// true:オーディオ対応
        /// </summary>
        /// <returns>オーディオ受信状態</returns>
        public bool checkAudioRecep()
        {
            // Each AudioRecep value is read as one character per channel, indexed by DispCH-1,
            // where '0' means true. With a value of "0100", DispCH 1 gives true and DispCH 2 gives
            // false.
            bool retRecep = false;
            if (!string.IsNullOrEmpty(Model))
            {
                foreach (string lKey in AudioRecep.Keys)
                {
                    if (!string.IsNullOrEmpty(lKey) && lKey.Contains(Model))    //ユーザ画面とCGIのモデルが対応
                    {
                        char[] c = AudioRecep[lKey].ToCharArray();
                        // A key whose string is too short for DispCH does not end the scan, so a
                        // later matching key can still answer; the first key that covers the
                        // channel decides.
                        if ((DispCH - 1) > -1 && (DispCH - 1) < c.Length)
                        {
                            if (c[DispCH - 1].Equals('0'))
                            {
                                retRecep = true;
                            }

                            break;
                        }
                    }
                }
            }
            return retRecep;
        }

        /// <summary>
        /// チャンネルごとのオーディオ送信状態を返却
        /// false:オーディオ非対応
        /// true:オーディオ対応
        /// </summary>
        /// <returns>オーディオ送信状態</returns>
        public bool checkAudioTrans()
        {
            // Transmission is only looked up for the ASM70 and X70 device types; every other
            // DeviceType returns false without reading AudioTrans.
            bool retTrans = false;
            if (!string.IsNullOrEmpty(Model))
            {
                switch (DeviceType)
                {
                    case (int)DEVICE_TYPE.ASM70:
                    case (int)DEVICE_TYPE.X70:
                        foreach (string lKey in AudioTrans.Keys)
                        {
                            if (!string.IsNullOrEmpty(lKey) && lKey.Contains(Model))    //ユーザ画面とCGIのモデルが対応
                            {
                                char[] c = AudioTrans[lKey].ToCharArray();
                                // Same per-channel rule as checkAudioRecep: '0' at DispCH-1 means
                                // true, and only an in-range key stops the scan.
                                if ((DispCH - 1) > -1 && (DispCH - 1) < c.Length)
                                {
                                    if (c[DispCH - 1].Equals('0'))
                                    {
                                        retTrans = true;
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                }
            }

            return retTrans;
        }

        /// <summary>
        /// プライバシーマスク解除処理
        /// </summary>
        public void OpeClearPrivacyMask()
        {
            // Defaults to also clearing the image while a mask is shown.
            OpeClearPrivacyMask(true);
        }

        /// <summary>
        /// プライバシーマスク解除処理
        /// </summary>
        public void OpeClearPrivacyMask(bool blnClearImage)
        {
            int iret = -1;

            // With blnClearImage false, only the mask boxes are hidden and the image is left as
            // is.
            if (blnClearImage)
            {
                if (MaskShow)
                {
                    ClearImage();
                }
            }

            // Keys are visited by index through ElementAt, so the loop can write MaskVisible[key]
            // back while walking the keys.
            for (int i = 0; i < MaskVisible.Keys.Count; i++)
            {
                // マスク表示状態
                int key = MaskVisible.Keys.ElementAt(i);

                if (MaskVisible[key])
                {
                    // 枠非表示
                    iret = BoxOperation(key,
                                        (int)BOXOPERATION_BOXTYPE.HIDDEN,
                                        0,
                                        0,
                                        0,
                                        0,
                                        0,
                                        0);

                    // Only a return of 0 marks the mask hidden; any other result leaves it flagged
                    // visible.
                    if (iret == 0)
                    {
                        // 非表示に更新
                        MaskVisible[key] = false;
                    }
                    else
                    {
                        // Combines the part above the 10,000,000 place with the last three digits:
                        // -12340003 gives -1 * 1000 + -3 = -1003.
                        int nErrorCgiReq = iret / 10000000 * 1000 + iret % 1000;

                        if (nErrorCgiReq == -1003)
                        {
                            // パスワード認証
                            this.nMaskHiddenRetryCount = 1;
                            // The retry timer takes over, and returning here leaves any later
                            // masks unprocessed by this call.
                            this.MaskHiddenTimer.Start();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 拡大範囲選択処理中断
        /// </summary>
        public void opeClearDragzoom()
        {
            // Box 1 holds the drag-zoom selection. The flags are cleared only if hiding it returns
            // 0, so a failed hide leaves them set for another try.
            if (Box1IsVisible)
            {
                int iReturn = BoxOperation(1,
                                            (int)BOXOPERATION_BOXTYPE.HIDDEN,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0);

                if (iReturn == 0)
                {
                    Box1IsVisible = false;
                    blnMouseBottunDown = false;
                }
            }
        }

        /// <summary>
        /// 顔検出・追尾関連 初期化処理
        /// </summary>
        public void FaceDetectInitialize(bool isFaceReg)
        {
            // Each setting is taken from its default and then range-checked; a value outside the
            // range falls back to the same default.
            _faceSelectFrameNumber = DEFAULT_SELECT_FRAME_NUMBER;
            if (_faceSelectFrameNumber < MIN_SELECT_FRAME_NUMBER || _faceSelectFrameNumber > MAX_SELECT_FRAME_NUMBER)
            {
                _faceSelectFrameNumber = DEFAULT_SELECT_FRAME_NUMBER;
            }

            _faceTrackInterval = DEFAULT_FACE_TRACK_INTERVAL;
            if (_faceTrackInterval < MIN_FACE_TRACK_INTERVAL || _faceTrackInterval > MAX_FACE_TRACK_INTERVAL)
            {
                _faceTrackInterval = DEFAULT_FACE_TRACK_INTERVAL;
            }

            // Duration and threshold are only checked against a lower bound.
            _faceTrackDuration = DEFAULT_FACE_TRACK_DURATION;
            if (_faceTrackDuration < MIN_FACE_TRACK_DURATION)
            {
                _faceTrackDuration = DEFAULT_FACE_TRACK_DURATION;
            }

            _faceImageThreshold = DEFAULT_FACE_IMAGE_THRESHOLD;
            if (_faceImageThreshold < MIN_FACE_IMAGE_THRESHOLD)
            {
                _faceImageThreshold = DEFAULT_FACE_IMAGE_THRESHOLD;
            }

            // These collections, the track timer and the stopwatch must exist before FaceDetect,
            // the tick handler or ClearFaceFrame run, because those methods use them without null
            // checks.
            _colDetectResult = new Collection<DetectResultAsm>();
            _colShapeNumber = new Collection<int>();
            _colTrackResult = new Collection<DetectResultAsm>();

            // The timer is created stopped; tmrFaceTrack_Tick restarts it itself after each
            // successful pass.
            _timerFaceTrack = new System.Windows.Forms.Timer();
            _timerFaceTrack.Tick += new EventHandler(tmrFaceTrack_Tick);
            _timerFaceTrack.Stop();

            _stopWatch = new System.Diagnostics.Stopwatch();
            _stopWatch.Reset();

            _isFace = true;
            _isFaceReg = isFaceReg;
        }

        /// <summary>
        /// フィッシュアイ関連 初期化処理
        /// </summary>
        public void FisheyeInitialize(bool isFisheye)
        {
            _isFisheye = isFisheye;
        }


        /// <summary>
        /// Track用のタイマー
        /// </summary>
        private void tmrFaceTrack_Tick(object sender, EventArgs e)
        {
            // Stopped at once, so no further tick fires while detection runs; it is restarted only
            // at the end of a successful pass.
            _timerFaceTrack.Stop();
            
            // _stopWatch measures total tracking time, while sw measures only this pass and is
            // used to keep the gap between passes near _faceTrackInterval.
            long trackingTime = _stopWatch.ElapsedMilliseconds;

            /* 処理前に時間を測る */
            bool errorFlag = false;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Reset();
            sw.Start();

            // Once the total reaches _faceTrackDuration, no detection is run and the end branch
            // below fires.
            if (trackingTime < _faceTrackDuration)
            {
                //---MultiCameraTrackingをコール---

                //DetectResult
                //1画面で最大MCT_MAX_DETECT_NUM個検出する可能性あり
                DetectResultAsm[] detectResult = new DetectResultAsm[MCT_MAX_DETECT_NUM];
                // Every slot is allocated up front because the tracker fills an array of
                // MCT_MAX_DETECT_NUM entries by reference.
                for (int i = 0; i < MCT_MAX_DETECT_NUM; i++)
                {
                    detectResult[i] = new DetectResultAsm();
                }

                //DetectImg:更新不要
                CMCTImageContainerAsm detectImg = new CMCTImageContainerAsm();

                //検出数
                int putnum = 0;

                // The hosted UserPsapi's current bitmap is searched for all faces; putnum receives
                // how many entries of detectResult were filled.
                bool retDetect = _multiCameraTracking.ExecDetectWrap(((UserPsapi)windowsFormsHost1.Child).getBitmapImage(),
                            (int)MCTTrackMode.MCT_TRACKING_ALL_FACE, ref detectImg, ref detectResult, ref putnum);
                if (!retDetect)
                {
                    lOutLog.OutputLog(String.Format("[CALL][tmrFaceTrack_Tick]viewNum:{0} ExecDetectWrap ERROR",
                            viewNum.ToString()), LogLevel.DEBUG);
                    errorFlag = true;        //ERROR
                }

                //ここでSelectした_trackingIDと同様の_trackinIDを探す
                int pos = -1;
                for (int i = 0; i < putnum; i++)
                {
                    // _colTrackResult[0] holds the face chosen for tracking. Each detection with
                    // the same trackingID is appended, so the collection grows into that face's
                    // track history, and pos ends at the last matching index.
                    if (_colTrackResult[0].trackingID == detectResult[i].trackingID)
                    {
                        pos = i;
                        _colTrackResult.Add(detectResult[i]);
                    }
                    else
                    {
                        lOutLog.OutputLog(String.Format("[CALL][tmrFaceTrack_Tick]viewNum:{0} Not Same TracK ID OrgTrackingID=[{1}] trackingID=[{2}]",
                            viewNum.ToString(), _colTrackResult[0].trackingID.ToString(), detectResult[i].trackingID.ToString()), LogLevel.DEBUG);
                    }
                }

                // Rescheduling requires the stopwatch to still be running and no error; once
                // ClearFaceFrame has reset the stopwatch, the loop ends here.
                if (_stopWatch.IsRunning && !errorFlag)
                {
                    // The next interval subtracts this pass's time, with MIN_TIMER_INTERVAL as the
                    // floor. With an interval of 500 and a minimum of 50, a 120 ms pass gives 380,
                    // and a 470 ms pass (over 450) gives 50.
                    if (sw.ElapsedMilliseconds <= (_faceTrackInterval - MIN_TIMER_INTERVAL))
                    {
                        _timerFaceTrack.Interval = (int)(_faceTrackInterval - sw.ElapsedMilliseconds);
                    }
                    else
                    {
                        _timerFaceTrack.Interval = MIN_TIMER_INTERVAL;
                    }
                    _timerFaceTrack.Start();

                }

                // Every slot except pos is disposed; the one at pos now belongs to _colTrackResult
                // and must stay alive.
                for (int i = 0; i < MCT_MAX_DETECT_NUM; i++)
                {
                    if (pos != i)
                        detectResult[i].Dispose();
                }

                detectImg.Dispose();
            }
            
            // A detection error ends tracking on the same tick, just as an elapsed duration does.
            if (trackingTime >= _faceTrackDuration || errorFlag == true)
            {
                // Reset also stops the stopwatch, so IsRunning is false for any later check.
                _stopWatch.Reset(); 
                
                // 顔選択枠ウィンドウを削除する
                if (_faceDetectWindow != null)
                {
                    if (this._faceDetectWindow.Dispatcher.CheckAccess())
                    {
                        // The Closed handler is detached before closing, so
                        // _faceDetectWindow_Closed is not invoked for this close.
                        _faceDetectWindow.Closed -= _faceDetectWindow_Closed;
                        _faceDetectWindow.Close();
                        _faceDetectWindow = null;
                    }
                    else
                    {
                        Action act = () =>
                        {
                            _faceDetectWindow.Closed -= _faceDetectWindow_Closed;
                            _faceDetectWindow.Close();
                            _faceDetectWindow = null;
                        };
                        this._faceDetectWindow.Dispatcher.Invoke
                        (System.Windows.Threading.DispatcherPriority.Render
                        , act);
                    }
                }

                // After the window is gone, the thumbnail list is shown and FaceTrackingEndEvent
                // is raised with null sender and arguments.
                FaceThumbnailListShow();

                if (FaceTrackingEndEvent != null)
                {
                    FaceTrackingEndEvent(null, null);
                }
            }
            sw.Stop();   //ストップウォッチを止める
        }



        /// <summary>
        /// 顔検知を開始する
        /// </summary>
        public bool FaceDetect()
        {

            // Detection runs only when DigitalZoom is 10, no error mark is shown and playback is
            // paused; if any condition fails, nothing is drawn and true is still returned.
            if (DigitalZoom == 10 && ErrorMarkVisible != Visibility.Visible && getPlayIconState == (int)PlayIconState.PAUSE)
            {

                //---MultiCameraTrackingをコール---
                //既存のインスタンスはdispose
                if (_multiCameraTracking != null)
                {
                    // Each detection disposes the previous tracker and creates and initialises a
                    // fresh one; a failed Init returns false before any frame is searched.
                    _multiCameraTracking.Dispose();
                    GC.Collect();
                }
                _multiCameraTracking = new CMultiCameraTrackingAsm();

                if (!_multiCameraTracking.Init())
                {
                    return false;
                }

                //1画面で最大MCT_MAX_DETECT_NUM個検出する可能性あり
                DetectResultAsm[] detectResult = new DetectResultAsm[MCT_MAX_DETECT_NUM];
                for (int i = 0; i < MCT_MAX_DETECT_NUM; i++)
                {
                    detectResult[i] = new DetectResultAsm();
                }

                //DetectImg:更新不要
                CMCTImageContainerAsm detectImg = new CMCTImageContainerAsm();

                //検出数
                int putnum = 0;

                bool retDetect = _multiCameraTracking.ExecDetectWrap(((UserPsapi)windowsFormsHost1.Child).getBitmapImage(),
                                    (int)MCTTrackMode.MCT_TRACKING_ALL_FACE, ref detectImg, ref detectResult, ref putnum);

                // On failure, every preallocated result and the image container are disposed
                // before returning false, so nothing is added to the collections.
                if (!retDetect)
                {
                    for (int i = 0; i < MCT_MAX_DETECT_NUM; i++)
                    {
                        detectResult[i].Dispose();
                    }
                    detectImg.Dispose();
                    return false;
                }

                // At most _faceSelectFrameNumber faces get boxes. The image size is read from
                // detectImg, the frame the detection ran on.
                for (int i = 0; i < putnum && i < _faceSelectFrameNumber; i++)
                {
                    int imgW = detectImg.GetWidth();
                    int imgH = detectImg.GetHeight();

                    lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} FaceDetect rect1[{1}] rect2[{2}] rect3[{3}] rect4[{4}]",
                            viewNum.ToString(), detectResult[i].dispRect[0].ToString(), detectResult[i].dispRect[1].ToString()
                            , detectResult[i].dispRect[2].ToString(), detectResult[i].dispRect[3].ToString()
                            ), LogLevel.DEBUG);

                    // dispRect is read as x, y, width and height, and converted to corner points
                    // before mapping into display coordinates.
                    int[] faceP1P2 = RectCompensation(detectResult[i].dispRect[0],
                                                detectResult[i].dispRect[1],
                                                (detectResult[i].dispRect[0] + detectResult[i].dispRect[2]),
                                                (detectResult[i].dispRect[1] + detectResult[i].dispRect[3]),
                                                imgW,
                                                imgH);

                    // Box numbers start at 1, so result i is drawn in box i+1; ClearFaceFrame and
                    // FaceDetect_ReWrite use the same numbering.
                    BoxOperation(i + 1,
                                    (int)BOXOPERATION_BOXTYPE.ASM_REC,
                                    FACE_DETECT_BORDER,
                                    (int)MAXSEL_FC.Double,
                                    faceP1P2[0],
                                    faceP1P2[1],
                                    faceP1P2[2],
                                    faceP1P2[3]);
                    // _colShapeNumberに追加
                    _colShapeNumber.Add(i+2);
                    // Kept results are appended to whatever the collections already hold;
                    // ClearFaceFrame is what empties them.
                    _colDetectResult.Add(detectResult[i]);

                }

                // Disposes every slot not moved into _colDetectResult: with putnum 7 and a limit
                // of 5, slots 0 to 4 are kept and disposal starts at index 5.
                for (int i = Math.Min(putnum, _faceSelectFrameNumber); i < MCT_MAX_DETECT_NUM; i++)
                {
                    detectResult[i].Dispose();
                }
                detectImg.Dispose();
            }
            return true;
        }

        /// <summary>
        /// 顔検知の再描画を行う
        /// </summary>
        public void FaceDetect_ReWrite()
        {
            // Boxes are rebuilt in collection order from the current image resolution and host
            // size, so positions follow any change in host size.
            int boxnum = 0;
            lOutLog.OutputLog(string.Format("[CALL][usrViewWpf]viewNum:{0} FaceDetect_ReWrite Count[{1}]"
                        , viewNum.ToString()
                        , _colDetectResult.Count)
                        , LogLevel.DEBUG);
            foreach (DetectResultAsm d in _colDetectResult)
            {
                // Width and height here come from UserPsapi's reported resolution, not from a
                // detection container.
                int imgW = ((UserPsapi)windowsFormsHost1.Child).ImageResolutionWidth;
                int imgH = ((UserPsapi)windowsFormsHost1.Child).ImageResolutionHeight;

                lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} FaceDetect_ReWrite rect1[{1}] rect2[{2}] rect3[{3}] rect4[{4}]",
                    viewNum.ToString(), d.dispRect[0].ToString(), d.dispRect[1].ToString()
                    , d.dispRect[2].ToString(), d.dispRect[3].ToString()
                    ), LogLevel.DEBUG);

                int[] faceP1P2 = RectCompensation(d.dispRect[0],
                                            d.dispRect[1],
                                            (d.dispRect[0] + d.dispRect[2]),
                                            (d.dispRect[1] + d.dispRect[3]),
                                            imgW,
                                            imgH);
                // Each box is hidden before it is drawn again at its new position.
                BoxOperation(boxnum + 1, (int)BOXOPERATION_BOXTYPE.HIDDEN, 0, 0, 0, 0, 0, 0);
                BoxOperation(boxnum + 1,
                                (int)BOXOPERATION_BOXTYPE.ASM_REC,
                                FACE_DETECT_BORDER,
                                (int)MAXSEL_FC.Double,
                                faceP1P2[0],
                                faceP1P2[1],
                                faceP1P2[2],
                                faceP1P2[3]);
                boxnum++;
            }
        }

        /// <summary>
        /// 顔検知・追跡枠表示用の座標置換
        /// </summary>
        private int[] RectCompensation(int x1, int y1, int x2, int y2, int imgW, int imgH)
        {
            // Negative corners are clamped to 0; values beyond the image size are not clamped.
            if (x1 < 0)
            {
                x1 = 0;
            }
            if (x2 < 0)
            {
                x2 = 0;
            }
            if (y1 < 0)
            {
                y1 = 0;
            }
            if (y2 < 0)
            {
                y2 = 0;
            }
            int[] pout = new int[4];
            // ucW and ucH are the host's size in WPF units, and the returned corners are in that
            // space.
            double ucW = windowsFormsHost1.ActualWidth;
            double ucH = windowsFormsHost1.ActualHeight;

            lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} RectCompensation ucW[{1}] ucH[{2}] imgW[{3}] imgH[{4}]",
                viewNum.ToString(), ucW.ToString(), ucH.ToString()
                , imgW.ToString(), imgH.ToString()
                ), LogLevel.DEBUG);

            try
            {
                Position pos = new Position();

                // PictureFitMode 0 keeps the image's aspect ratio inside the host and offsets the
                // box by the centring margin; any other mode stretches each axis independently.
                if (((UserPsapi)windowsFormsHost1.Child).PictureFitMode == 0)
                {
                    pos = new Position();
                    // 描画横幅からの座標の横幅に対する差分
                    int vw = 0;

                    double drawW = ucW;                                 // 表示画像幅
                    // drawH is the height the image would have at full host width. For a 1920x1080
                    // image in a 640x480 host it is 360, below 480, so the middle branch applies
                    // with PosY 360 and a margin vw of (480 - 360) / 2 = 60 added to both y
                    // values.
                    double drawH = (double)imgH * drawW / (double)imgW; // 表示画像高

                    int[] xy1 = new int[2];
                    int[] xy2 = new int[2];

                    // Taken only when the scaled height equals the host height exactly; no margin
                    // is added.
                    if (drawH == windowsFormsHost1.ActualHeight)
                    {
                        pos.PosX = (int)ucW;
                        pos.PosY = (int)ucH; // 画像の高さ

                        pout[0] = getMaskPosition(x1, imgW, pos.PosX);
                        pout[1] = getMaskPosition(y1, imgH, pos.PosY);
                        pout[2] = getMaskPosition(x2, imgW, pos.PosX);
                        pout[3] = getMaskPosition(y2, imgH, pos.PosY);
                    }
                    else if (drawH < windowsFormsHost1.ActualHeight)
                    {
                        pos.PosX = (int)ucW;
                        pos.PosY = (int)drawH; // 画像の高さ
                        vw = ((int)ucH - pos.PosY) / 2;         // 描画領域の高さから表示画像高を引きそれを反分した値(表示領域内で上下の余白)

                        xy1[0] = getMaskPosition(x1, imgW, pos.PosX);         // x座標
                        xy1[1] = getMaskPosition(y1, imgH, pos.PosY);         // y座標
                        xy2[0] = getMaskPosition(x2, imgW, pos.PosX);         // x座標
                        xy2[1] = getMaskPosition(y2, imgH, pos.PosY);         // y座標

                        pout[0] = xy1[0];
                        pout[1] = xy1[1] + vw;
                        if (pout[1] < 0) pout[1] = 0;
                        pout[2] = xy2[0];
                        pout[3] = xy2[1] + vw;
                        if (pout[3] < 0) pout[3] = 0;
                    }
                    else
                    {
                        // Here the image fills the full host height, its width becomes
                        // imgW*ucH/imgH, and half of the leftover width is added to both x values.
                        pos.PosY = (int)ucH;
                        pos.PosX = (int)(imgW * (ucH / imgH));      // 画像の横幅
                        vw = ((int)ucW - pos.PosX) / 2;            // 描画領域の横幅から表示画像幅を引きそれを反分した値(表示領域内で左右の余白)

                        xy1[0] = getMaskPosition(x1, imgW, pos.PosX);         // x座標
                        xy1[1] = getMaskPosition(y1, imgH, pos.PosY);         // y座標
                        xy2[0] = getMaskPosition(x2, imgW, pos.PosX);         // x座標
                        xy2[1] = getMaskPosition(y2, imgH, pos.PosY);         // y座標

                        pout[0] = xy1[0] + vw;
                        if (pout[0] < 0) pout[0] = 0;
                        pout[1] = xy1[1];
                        pout[2] = xy2[0] + vw;
                        if (pout[2] < 0) pout[2] = 0;
                        pout[3] = xy2[1];

                    }
                }
                else
                {
                    // アスペクト比１：１
                    pout[0] = (int)(x1 * (ucW / imgW));       // x座標
                    // In this mode x scales by ucW/imgW and y by ucH/imgH: an x of 960 in a
                    // 1920-wide image shown 640 wide becomes 960 * (640 / 1920) = 320.
                    pout[1] = (int)(y1 * (ucH / imgH));       // y座標
                    pout[2] = (int)(x2 * (ucW / imgW));       // x座標
                    pout[3] = (int)(y2 * (ucH / imgH));       // y座標
                }
            }
            catch (Exception ex)
            {
                // On any exception, the array is returned as filled so far, with untouched entries
                // still 0.
                lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} Error={1}",
                    viewNum.ToString(), ex.ToString()
                    ), LogLevel.DEBUG);
            }
            lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} RectCompensation x1[{1}] y1[{2}] x2[{3}] y2[{4}]",
                viewNum.ToString(), pout[0].ToString(), pout[1].ToString()
                , pout[2].ToString(), pout[3].ToString()
                ), LogLevel.DEBUG);

            return pout;
        }

        /// <summary>
        /// MouseUpで取得した座標をもとに追尾対象の顔情報を特定する
        /// </summary>
        /// <returns>検出された顔が、ユーザが選択した座標に含まれるか</returns>
        public bool GetSelectedFaceInfo()
        {
            // This overload discards the found face and only reports whether the point hit one.
            DetectResultAsm detectResult = null;

            return GetSelectedFaceInfo(ref detectResult);
        }

        /// <summary>
        /// MouseUpで取得した座標をもとに追尾対象の顔情報を特定する
        /// </summary>
        /// <returns>引数にて顔情報格納</returns>
        public bool GetSelectedFaceInfo(ref DetectResultAsm detectResult)
        {
            var ret = false;

            // Hit-testing runs only at the Standard resolution; otherwise false is returned and
            // detectResult is left unchanged.
            var maxSize = ((UserPsapi)windowsFormsHost1.Child).GetImageResolution;
            if (maxSize == (int)MaxSize.Standard)
            {
                int imgW = ((UserPsapi)windowsFormsHost1.Child).ImageResolutionWidth;
                int imgH = ((UserPsapi)windowsFormsHost1.Child).ImageResolutionHeight;

                // The stored point is compared in the same display coordinates that
                // RectCompensation gives the drawn boxes.
                int click_x = m_posFaceSelect.X;
                int click_y = m_posFaceSelect.Y;

                for (int i = 0; i < _colDetectResult.Count; i++)
                {
                    lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} GetSelectedFaceInfo rect1[{1}] rect2[{2}] rect3[{3}] rect4[{4}]",
                    viewNum.ToString(), _colDetectResult[i].dispRect[0].ToString(), _colDetectResult[i].dispRect[1].ToString()
                    , _colDetectResult[i].dispRect[2].ToString(), _colDetectResult[i].dispRect[3].ToString()
                    ), LogLevel.DEBUG);
                    int[] faceP1P2 = RectCompensation(_colDetectResult[i].dispRect[0],
                                                _colDetectResult[i].dispRect[1],
                                                (_colDetectResult[i].dispRect[0] + _colDetectResult[i].dispRect[2]),
                                                (_colDetectResult[i].dispRect[1] + _colDetectResult[i].dispRect[3]),
                                                imgW,
                                                imgH);

                    lOutLog.OutputLog(String.Format("[CALL][usrViewWpf]viewNum:{0} RectCompensation click_x[{1}] click_y[{2}]",
                    viewNum.ToString(), click_x.ToString(), click_y.ToString()
                    ), LogLevel.DEBUG);
                    
                    // Edges are inclusive, and the first rectangle containing the point wins even
                    // if a later box overlaps it. The returned object is the one held in
                    // _colDetectResult, which ClearFaceFrame disposes.
                    if (faceP1P2[0] <= click_x
                     && faceP1P2[2] >= click_x
                     && faceP1P2[1] <= click_y
                     && faceP1P2[3] >= click_y
                    )
                    {
                        detectResult = _colDetectResult[i];
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 顔を検出した枠/オーバーレイを解除する
        /// </summary>
        private void ClearFaceFrame()
        {
            // Stopping the timer and resetting the stopwatch together end any tracking loop,
            // because the tick handler only reschedules while the stopwatch runs.
            if (_timerFaceTrack.Enabled)
            {
                _timerFaceTrack.Stop();
            }
            _stopWatch.Reset();
            
            for (int i = 0; i < _colDetectResult.Count; i++)
            {
                // Exceptions from hiding a box are swallowed, so every result is still disposed.
                try
                {
                    BoxOperation(i + 1, (int)BOXOPERATION_BOXTYPE.HIDDEN, 0, 0, 0, 0, 0, 0);
                }
                catch
                {
                }
                _colDetectResult[i].Dispose();
            }
            // Both collections are cleared after the loop; _colTrackResult is left as is.
            _colShapeNumber.Clear();
            _colDetectResult.Clear();
        }
    }
}
