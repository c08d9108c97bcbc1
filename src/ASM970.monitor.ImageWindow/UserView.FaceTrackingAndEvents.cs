/*
 * Part of the UserView control: face detection and tracking on the hosted viewer image, and
 * routing of viewer and device events. GetFaceTrack runs _multiCameraTracking on the hosted bitmap
 * and keeps one selected result in _colTrackResult. StartFaceTrack then starts _timerFaceTrack and
 * a FaceDetectWindow, FaceThumbnailListShow turns the tracked results into a ThumbnailListWindow,
 * and ClearAllFaceFrame tears everything down. ASR500 handlers move to the dispatcher thread,
 * convert their arguments into the psapi argument types and reuse the psapi handlers, which log,
 * filter and re-raise them as UserView events. A right click opens a PopupWindow whose chosen
 * action is passed on through MyPopupMenu.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Lib_FaceTracking;
using ASM970.Lib.Common;
using ASM970.Lib.ipropsapi;
using ASM970.monitor.ImageWindow.Properties;
using ASM970.monitor.WriteLog;
using ASM970.Lib.XML;
using System.Windows.Threading;
using ASM970.Lib.ResolveHost;
using ASM970.Lib.RemoteTransObject;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Linq;
using ASM970.Lib.EvApi;
using System.Security.Cryptography;
using System.Windows.Forms;
using Label = System.Windows.Controls.Label;
using Panel = System.Windows.Controls.Panel;
using UserControl = System.Windows.Controls.UserControl;
using Clipboard = System.Windows.Forms.Clipboard;
using Control = System.Windows.Forms.Control;
using Cursor = System.Windows.Forms.Cursor;
using ToolTip = System.Windows.Controls.ToolTip;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using Bitmap = System.Drawing.Bitmap;
using Image = System.Windows.Controls.Image;
using DetectResult_ex = Lib_FaceTracking.DetectResult_ex;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Screen = System.Windows.Forms.Screen;
using Brushes = System.Windows.Media.Brushes;
using LogLevel = ASM970.Lib.WriteLog.LogLevel;

#pragma warning disable CS0108 // メンバーが継承されたメンバーを非表示にします

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// フェースかフェース＆インテリビュー
    /// </summary>
    public partial class UserView : UserControl, IDisposable
    {
        /// <summary>
        /// 全ての顔枠描画解除
        /// </summary>
        public void ClearAllFaceFrame()
        {
            //ASR500の場合は何もしない。
            if (DeviceType == DeviceType_ASR500)
            {
                // ASR500 devices get no face frames in this control, so there is nothing to
                // release.
                return;
            }

            // m_blnStartFace is set to true at the end of StartFaceTrack. After a start, the first
            // call here only clears the flag and keeps the search running; the next call does the
            // full teardown.
            if (m_blnStartFace ==false)
            {

                // Stopping the timer first keeps any further tracking ticks from running while the
                // results below are disposed.
                if (this._timerFaceTrack.Enabled)
                {
                    this._timerFaceTrack.Stop();
                }
                this._stopWatch.Reset();
                // The Closed handler stays attached on this path, so closing the window also runs
                // _faceDetectWindow_Closed, which disposes and clears _colTrackResult.
                if (this._faceDetectWindow != null)
                {
                    // A WPF window may only be closed on its own dispatcher thread. CheckAccess
                    // decides whether to close it directly or marshal the call.
                    if (this._faceDetectWindow.Dispatcher.CheckAccess())
                    {
                        this._faceDetectWindow.Close();
                        this._faceDetectWindow = null;
                    }
                    else
                    {
                        System.Action action = delegate
                        {
                            this._faceDetectWindow.Close();
                            this._faceDetectWindow = null;
                        };
                        // Dispatcher.Invoke blocks until the window is closed, so the null check
                        // above and the disposal below do not overlap with the close.
                        this._faceDetectWindow.Dispatcher.Invoke(DispatcherPriority.Render, action);
                    }
                }
                // BoxOperation receives the 1-based slot number (i + 1) with all other arguments
                // zero for each held detection. Each result is then disposed, because
                // _colDetectResult owns these objects until it is cleared.
                for (int i = 0; i < this._colDetectResult.Count; i++)
                {
                    BoxOperation(i + 1, 0, 0, 0, 0, 0, 0, 0);

                    this._colDetectResult[i].Dispose();
                }
                this._colShapeNumber.Clear();
                this._colDetectResult.Clear();
            }
            else
            {
                m_blnStartFace = false;
            }
        }

        /// <summary>
        /// フェース検出
        /// </summary>
        public bool GetFaceTrack()
        {
            //フェース枠の描画解除
            try
            {
                // Any exception from clearing the previous frames is caught, so detection still
                // goes ahead.
                ClearFaceFrame();
            }catch(Exception ee)
            {

            }
            
            // A fixed array of MCT_MAX_DETECT_NUM fresh results is handed to the detector. Every
            // element must be disposed on each exit path unless it has been moved into a
            // collection.
            DetectResultAsm[] detectResult = new DetectResultAsm[MCT_MAX_DETECT_NUM];
            for (int ii = 0; ii < MCT_MAX_DETECT_NUM; ii++)
            {
                detectResult[ii] = new DetectResultAsm();
            }
            CMCTImageContainerAsm container = new CMCTImageContainerAsm();
            int DetectedNum = 0;
            // ExecDetectWrap fills detectResult and DetectedNum from the bitmap taken from the
            // hosted UserPsapi control. The container is used only for this call and is disposed
            // afterwards on every path.
            bool blnGetFace = _multiCameraTracking.ExecDetectWrap(((UserPsapi)this.windowsFormsHost1.Child).getBitmapImage(), 1, ref container, ref detectResult, ref DetectedNum);
            if(!blnGetFace)
            {
                // On detection failure nothing has been stored yet, so all array elements and the
                // container are released here.
                for (int ii = 0; ii < MCT_MAX_DETECT_NUM; ii++)
                {
                    detectResult[ii].Dispose();
                }
                container.Dispose();
                return false;
            }

            // At most _faceSelectFrameNumber detections are kept. For example, with DetectedNum 3
            // and _faceSelectFrameNumber 2, elements 0 and 1 are added and elements from 2 upward
            // are disposed below.
            for (int i = 0; i < DetectedNum && i < _faceSelectFrameNumber; i++)
            {
                this._colDetectResult.Add(detectResult[i]);
                
            }

            DetectResultAsm sFaceInfo = null;
	
	        // The kept detections are already in _colDetectResult when GetSelectedFaceInfo runs.
	        // On success it yields the single result that becomes the tracking target.
	        if(GetSelectedFaceInfo(ref sFaceInfo))
	        {
		        // The start index matches the loop above, so each array element is disposed
		        // exactly once: either here or through _colDetectResult.
		        for(int ii=Math.Min(DetectedNum, _faceSelectFrameNumber);ii<MCT_MAX_DETECT_NUM;ii++)
		        {
                    detectResult[ii].Dispose();
		        }

                foreach(DetectResultAsm  item in _colDetectResult)
                {
                    // The selected result is skipped because it moves into _colTrackResult.
                    // Disposing it here would leave the tracker holding a released object.
                    if(sFaceInfo != item)
                    {
                        item.Dispose();
                    }
                }
                _colDetectResult.Clear();
                container.Dispose();

                // _colTrackResult ends with exactly one entry. This is the entry that
                // StartFaceTrack checks and that GetFaceTrack(ref byte[]) reads at index 0.
                this._colTrackResult.Clear();
                this._colTrackResult.Add(sFaceInfo);
	        }
	        else
	        {
		        // On this path only the unused tail and the container are released. The kept
		        // detections stay in _colDetectResult.
		        for(int ii=Math.Min(DetectedNum, _faceSelectFrameNumber);ii<MCT_MAX_DETECT_NUM;ii++)
		        {
                    detectResult[ii].Dispose();
		        }
                container.Dispose();
		        return false;
	        }
        	
	
            return true;
        }

        /// <summary>
        /// Overload that also returns the selected face's thumbnail as bytes. If detection or
        /// selection fails, image is left untouched and false is returned.
        /// </summary>
        public bool GetFaceTrack(ref byte[] image)
        {

            bool bRet = false;
            if(this.GetFaceTrack())
            {
                ImageConverter converter = new ImageConverter();

                // ImageConverter turns the thumbnail image into a byte array, which gives the
                // caller a plain encoded image instead of the disposable result object.
                image = (byte[])converter.ConvertTo(_colTrackResult[0].dispThumb.GetData(), typeof(byte[]));
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// 顔の検索開始
        /// </summary>
        /// <param name="mode">モード</param>
        public bool StartFaceTrack(int mode)
        {
            //サムネールリストウィンドウの生成
            if (this.m_frmTlw != null)
            {
                // Any open thumbnail list from an earlier search is closed before a new search
                // starts.
                this.m_frmTlw.Close();
                this.m_frmTlw = null;
            }

            // Detection runs only when no target is tracked yet. An existing target in
            // _colTrackResult is reused as it is.
            if (_colTrackResult.Count <= 0)
            {
                //フェース検知する。
                if(!this.GetFaceTrack())
                {
                    return false;
                }
            }
            
            // The mode is kept in _faceSearchMode and later passed to ThumbnailListWindow by
            // FaceThumbnailListShow.
            _faceSearchMode = mode;

            //検索処理を開始する。
            this._timerFaceTrack.Interval = _faceTrackInterval;
            // The interval is set before Start, so the first tick already uses _faceTrackInterval.
            this._timerFaceTrack.Start();

            // Reset followed by Start restarts the stopwatch from zero for this search.
            this._stopWatch.Reset();
            this._stopWatch.Start();

            if (this._faceDetectWindow != null)
            {
                if (this._faceDetectWindow.Dispatcher.CheckAccess())
                {
                    // The Closed handler is removed before closing. Otherwise
                    // _faceDetectWindow_Closed would run and dispose the target just placed in
                    // _colTrackResult.
                    this._faceDetectWindow.Closed -= new EventHandler(this._faceDetectWindow_Closed);
                    this._faceDetectWindow.Close();
                    this._faceDetectWindow = null;
                }
                else
                {
                    System.Action action = delegate
                    {
                        this._faceDetectWindow.Closed -= new EventHandler(this._faceDetectWindow_Closed);
                        this._faceDetectWindow.Close();
                        this._faceDetectWindow = null;
                    };
                    // Same close as above, marshalled to the window's dispatcher thread. Invoke
                    // waits for it to finish.
                    this._faceDetectWindow.Dispatcher.Invoke(DispatcherPriority.Render, action);
                }
                this._faceDetectWindow = null;
            }
            this._faceDetectWindow = new FaceDetectWindow();
            // Cancelling from the detect window calls ClearFaceFrame on this control.
            this._faceDetectWindow.FaceTrackCancel = ClearFaceFrame;
            // Closing the new window later disposes the tracked results through
            // _faceDetectWindow_Closed.
            this._faceDetectWindow.Closed += new EventHandler(this._faceDetectWindow_Closed);

            this._faceDetectWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this._faceDetectWindow.Owner = Window.GetWindow(this);
            this._faceDetectWindow.Show();
            // Setting Topmost to true and then back to false brings the window to the front
            // without keeping it above other windows.
            this._faceDetectWindow.Topmost = true;
            this._faceDetectWindow.Topmost = false;
            // Makes the next ClearAllFaceFrame call only reset this flag instead of tearing down
            // the search that was just started.
            m_blnStartFace = true;
            return true;
            
        }
        /// <summary>
        /// Runs when the detect window closes. It drops the reference and disposes every tracked
        /// result, because this collection owns them.
        /// </summary>
        private void _faceDetectWindow_Closed(object sender, EventArgs e)
        {
            this._faceDetectWindow = null;
            foreach (DetectResult_ex item in this._colTrackResult)
            {
                item.Dispose();
            }
            this._colTrackResult.Clear();
        }

        /// <summary>
        /// 検索結果の顔のサムネイル一覧表示
        /// </summary>
        public void FaceThumbnailListShow()
        {
            //====================================
            //検索結果ウィンドウの生成
            //====================================
            if (this._colTrackResult != null)
            {
                // Thumbnails and scores are collected in parallel, so index n of colCaptureDatas
                // pairs with index n of colScore.
                Collection<byte[]> colCaptureDatas = new Collection<byte[]>();
                Collection<float> colScore = new Collection<float>();
                float score = 0;
                ImageConverter converter = new ImageConverter();

                byte[] captureimage;
                foreach (DetectResultAsm item in this._colTrackResult)
                {
                    // Only results scoring at least _faceImageThreshold are shown. For example,
                    // with a threshold of 0.5, scores 0.7 and 0.3 give one thumbnail.
                    score = DetectResultAsm.GetDetectScore(item);
                    //正面顔値によるフィルタ
                    if (_faceImageThreshold <= score)
                    {
                        captureimage = (byte[])converter.ConvertTo(item.dispThumb.GetData(), typeof(byte[]));
                        colCaptureDatas.Add(captureimage);
                        colScore.Add(score);
                    }
                    // Each result is disposed whether or not it passed the filter. Its thumbnail
                    // has already been copied into a byte array, so the window does not depend on
                    // it.
                    item.Dispose();
                    
                }
                // After this the tracked results are gone, so StartFaceTrack will run a new
                // detection next time.
                this._colTrackResult.Clear();

                if (this.m_frmTlw != null)
                {
                    this.m_frmTlw.Close();
                    this.m_frmTlw = null;
                }
                // If no thumbnail passed the filter, no window is opened, and any earlier list has
                // already been closed above.
                if (colCaptureDatas.Count > 0)
                {
                    this.m_frmTlw = new ThumbnailListWindow(colCaptureDatas, colScore, _isFaceReg, _faceSearchMode);
                    // Operations the user picks in the list come back through
                    // m_frmTlw_UCSetFaceImageCall.
                    this.m_frmTlw.UCSetFaceImageCall += new UCSetFaceImageCallDelegate(m_frmTlw_UCSetFaceImageCall);
                    this.m_frmTlw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    this.m_frmTlw.Owner = Window.GetWindow(this);
                    this.m_frmTlw.Show();
                    this.m_frmTlw.Topmost = true;
                    this.m_frmTlw.Topmost = false;
                }
            }
        }

        /// <summary>
        /// Passes the selected image and operation number on to FaceThumbOperateEventHandler
        /// subscribers. It returns true whether or not anyone is subscribed.
        /// </summary>
        private bool m_frmTlw_UCSetFaceImageCall(byte[] imageSource, int opeNo)
        {
            if (FaceThumbOperateEventHandler != null)
            {
                FaceThumbOperateEventHandler(imageSource, opeNo);
            }

            return true;
        }

        #region "送信エラーイベント"
        /// <summary>
        /// カメラ毎受信時呼出し関数
        /// </summary>
        private void sendMyOnError(int errorCode, String errorDescription, int errorCodeFull)
        {
            //EventObjクラスのインスタンスを宣言
            EventObj aEventObj = new EventObj();
            // Wraps the error as an ERROR_NOTICE event. It carries both the condensed code
            // (ErrorCode) and the code as reported (ErrorCodeFull).
            aEventObj.EventNo = EventObj.EventKind.ERROR_NOTICE;
            aEventObj.ErrorNotice = new clsErrorNotification();
            aEventObj.ErrorNotice.OccurredError = 0;				//エラー発生確認
            aEventObj.ErrorNotice.ErrorCode = errorCode;			//エラーコード(短縮)
            aEventObj.ErrorNotice.ErrorMes = errorDescription;	    //エラーメッセージ..後に取得するように
            aEventObj.ErrorNotice.ErrorCodeFull = errorCodeFull;	//エラーコード(フル)
            //イベント通知
            if (this.MyOnError != null)
            {
                // Subscribers are called synchronously on the calling thread.
                this.MyOnError(this, aEventObj);
            }
            aEventObj = null;
        }
        #endregion

        #region "psapiイベント"
        /// <summary>
        /// psapiエラーイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="data">引数</param>
        private void psapi_OnError(object sender, OnErrorArgs data)
        {
            // Every error is logged at DEBUG on entry. It is logged again at ERROR below when
            // arguments are present.
            lOutLog.OutputLog("[EVENT][usrViewWpf]viewNum:" + this.viewNum + " psapi_OnError " +
                           "DeviceType:[" + DeviceType.ToString() + "]",
                           LogLevel.DEBUG);
            if (data != null)
            {
                lOutLog.OutputLog("[Error][UserView]viewNum:" + this.viewNum + " psapi_OnError" +
                            " ErrorCode:[" + data.errorCode + "]" +
                            " ErrorDescription:" + data.description,
                            LogLevel.ERROR);

                // ASR500 errors skip the condensing below. The raw code is passed as both the
                // short and the full code.
                if (DeviceType == DeviceType_ASR500)
                {
                    switch (data.errorCode)
                    {
                        // These three ASR500 codes end here with no notification.
                        case -17:
                        case -5:
                        case -4:
                            return;

                        default:
                            break;
                    }
                    lOutLog.OutputLog("[CALL][usrViewWpf]viewNum:" + viewNum + 
                        " GetType ASR500 -> sendMyOnError call", LogLevel.ERROR);
                    sendMyOnError(data.errorCode, data.description, data.errorCode);

                }
                else
                {
                    #region "ErrorCode判定"
                    // These two full codes are dropped before condensing.
                    if (data.errorCode == -32246706 ||
                        data.errorCode == -32246710)
                    {
                        data = null;
                        return;
                    }

                    #region "ASMエラー判定"
                    // Keeps the leading digits and the last three digits. For example, -20001315 /
                    // 10000000 = -2 (truncated toward zero), times 1000 gives -2000, and -20001315
                    // % 1000 = -315, so the result is -2315.
                    int lngErrCode = data.errorCode / 10000000 * 1000 + data.errorCode % 1000;
                    // Codes listed in ErrorList are handled only by the connection check below.
                    // All other codes are either audio-state updates or forwarded as error
                    // notices.
                    if (!ErrorList.Contains(lngErrCode))
                    {
                        //ﾏｲｸのﾚﾍﾞﾙおかしいエラーの判定onerror。
                        if (AudioStateErrorList.Contains(lngErrCode))
                        {
                            switch (lngErrCode)
                            {
                                case -2315:
                                    // The error mark replaces the normal mark only while the
                                    // normal mark is shown, so a hidden mark stays hidden.
                                    if (AudioRcvMarkVisible == Visibility.Visible)
                                    {
                                        AudioRcvMarkVisible = Visibility.Hidden;
                                        AudioRcvErrorMarkVisible = Visibility.Visible;
                                    }
                                    break;
                                case -2316:
                                    if (AudioSndMarkVisible == Visibility.Visible)
                                    {
                                        AudioSndMarkVisible = Visibility.Hidden;
                                        AudioSndErrorMarkVisible = Visibility.Visible;
                                    }
                                    break;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // The condensed code is sent as ErrorCode and the original as
                            // ErrorCodeFull.
                            sendMyOnError(lngErrCode, data.description, data.errorCode);
                        }
                    }
                    else
                    {
                        // These two listed codes mark the view as disconnected and clear the
                        // displayed image. Other codes in ErrorList produce no notification.
                        if (lngErrCode == -2306 ||
                            lngErrCode == -2307)
                        {
                            ConnectFlg = false;
                            ClearImage();
                        }
                    }

                    #endregion
                    #endregion
                }
            }

            data = null;
        }

        /// <summary>
        /// Converts ASR500 error arguments into OnErrorArgs and hands them to psapi_OnError on the
        /// dispatcher thread.
        /// </summary>
        private void ASR500_OnError(object sender, ASM970.Lib.EvApi.ErrorArgs data)
        {
            if (data != null)
            {
                lOutLog.OutputLog("###ASR500_OnError viewNum:" + this.viewNum +
                    " ErrorCode:" + data.ErrorCode +
                    ",ErrorDescription:" + data.Description, LogLevel.ERROR);
                
                // While the sync mark is shown, the error is always queued with BeginInvoke, even
                // on the UI thread, so this handler returns before psapi_OnError runs.
                if(this.getSyncMarkVisible == Visibility.Visible)
                {
                    lOutLog.OutputLog("### ASR500_OnError: ViewNum:" + this.viewNum + 
                        ", getSyncMarkVisible == Visibility.Visible", LogLevel.ERROR);
                    Dispatcher.BeginInvoke(new Action<object, OnErrorArgs>(psapi_OnError),
                        sender, new OnErrorArgs(data.ErrorCode, data.Description));
                }
                else
                {
                    if (Dispatcher.CheckAccess())
                    {
                        lOutLog.OutputLog("### ASR500_OnError: ViewNum:" + this.viewNum +
                            ", getSyncMarkVisible != Visibility.Visible", LogLevel.ERROR);
                        psapi_OnError(sender, new OnErrorArgs(data.ErrorCode, data.Description));
                    }
                    else
                    {
                        lOutLog.OutputLog("### ASR500_OnError: from another thread" + this.viewNum,
                            LogLevel.ERROR);

                        // Requeues this same handler on the dispatcher. There CheckAccess passes
                        // and the direct call branch runs.
                        Dispatcher.BeginInvoke(new Action<object, ASM970.Lib.EvApi.ErrorArgs>(ASR500_OnError),
                            sender, data);

                    }
                }
            }

            data = null;
        }

        /// <summary>
        /// psapiプレイステータスイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="data">引数</param>
        private void UserView_OnPlayStatus(object sender, OnStatusArgs data)
        {
            // Logs the status and raises MyUserViewPlayStatus synchronously on the calling thread.
            lOutLog.OutputLog(
                "[EVENT][UserView]ViewNum:" + this.viewNum + " psapi_OnPlayStatus" +
                " Status:[" + data.status + "]",
                LogLevel.DEBUG);
            if (MyUserViewPlayStatus != null)
            {
                MyUserViewPlayStatus(this, data);
            }

            data = null;
        }

        private void ASR500_OnPlayStatus(object sender, ASM970.Lib.EvApi.PSAPIPlayStatusArgs data)
        {
            lOutLog.OutputLog("[EVENT]### ASR500_OnPlayStatus" +
                " ViewNum:" + this.viewNum +
                ",PSAPIPlayStatus:" + data.Status, LogLevel.DEBUG);

            // Play status from ASR500 must be handled on the dispatcher thread. Off-thread calls
            // re-enter through Invoke below.
            if (Dispatcher.CheckAccess())
            {
                lOutLog.OutputLog("###ASR500_OnPlayStatus:", 
                    LogLevel.DEBUG);
                OnStatusArgs statusArgs = new OnStatusArgs();
                // The camera index is shifted by one to form the channel, so CameraIndex 0 becomes
                // channel 1.
                statusArgs.channel = (int)data.CameraIndex + 1;
                statusArgs.status = data.Status;
                UserView_OnPlayStatus(this, statusArgs);
            }
            else
            {
                lOutLog.OutputLog("###ASR500_OnPlayStatus: from another Thread",
                    LogLevel.DEBUG);
                // Invoke blocks the device callback thread until the UI thread has handled the
                // status.
                Dispatcher.Invoke(new Action<object, ASM970.Lib.EvApi.PSAPIPlayStatusArgs>(ASR500_OnPlayStatus),
                    sender, data);
            }
        }

        /// <summary>
        /// psapi記録ステータスイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="data">引数</param>
        private void UserView_OnRecordStatus(object sender, OnRecordStatusArg data)
        {
            // Stays true unless a forward or rewind gap of 13 seconds or less suppresses the event
            // below.
            bool isVisible = true;
            lOutLog.OutputLog("[EVENT][UserView]viewNum:" + this.viewNum + " UserView_OnRecordStatus" +
                " data.recType[" + data.recType + "]" +
                "data.timeDate[" + data.timeDate + "]" +
                "data.nextRecTime[" + data.nextRecTime + "]" +
                "TimeZone:" + TimeZonePSAPI,
                LogLevel.ERROR);

            #region "時刻でイベント制御を行う"
            try
            {
                // With no time string the event is forwarded unchanged. A time string that fails
                // to parse is only logged, and no event is raised.
                if (!string.IsNullOrEmpty(data.timeDate)) //時刻あり
                {
                    DateTime ldateRec;
                    if (DateTime.TryParse(data.timeDate, out ldateRec))
                    {
                        //時刻はTimeZone設定で送られてくるため、UTCに戻す。2013/4/19
                        ldateRec = ldateRec - (new TimeSpan(0, TimeZonePSAPI, 0));
                        if (data.isDst == 1)
                        {
                            ldateRec = ldateRec - (new TimeSpan(1, 0, 0));
                        }
                        // A missing next time is normalised to null and the event is still raised.
                        // A next time that fails to parse is logged, and the event is raised with
                        // the strings unchanged.
                        if (!string.IsNullOrEmpty(data.nextRecTime))
                        {
                            DateTime ldateNext;

                            if (DateTime.TryParse(data.nextRecTime, out ldateNext))
                            {
                                //時刻はTimeZone設定で送られてくるため、UTCに戻す。2013/4/19
                                ldateNext = ldateNext - (new TimeSpan(0, TimeZonePSAPI, 0));
                                if (data.isDstNext == 1)
                                {
                                    ldateNext = ldateNext - (new TimeSpan(1, 0, 0));
                                }
                                // The expected order of the two times depends on play direction.
                                // Other play states leave the strings unchanged.
                                switch (getPlayIconState)
                                {
                                    case (int)PlayStatus.PLAY_STATUS_FORWARD: //(1):
                                    case (int)PlayStatus.PLAY_STATUS_FORWARD_BULK://(4):
                                        // Going forward, a current time later than the next time
                                        // clears nextRecTime. The event is still raised.
                                        if (ldateRec > ldateNext) //旧以前の場合Clientと反転
                                        {
                                            data.nextRecTime = null;
                                        }
                                        else
                                        {
                                            TimeSpan ldiff = ldateNext - ldateRec;
                                            // For example, current 12:00:00 and next 12:00:10 give
                                            // a 10-second gap, so isVisible becomes false and no
                                            // record event is raised.
                                            if (ldiff.TotalSeconds <= 13)
                                            {
                                                isVisible = false;
                                            }
                                            else
                                            {
                                                // In a custom format string, "/" and ":" are
                                                // replaced by the current culture's separators. The
                                                // replacements below restore "/" and ":", so the
                                                // strings always come out in yyyy/MM/dd HH:mm:ss
                                                // form.
                                                string S1 = ldateRec.ToString("yyyy/MM/dd HH:mm:ss");
                                                string S2 = ldateNext.ToString("yyyy/MM/dd HH:mm:ss");
                                                string[] l1 = S1.Split(' ');
                                                string[] l2 = S2.Split(' ');

                                                System.Globalization.DateTimeFormatInfo WinInfo
                                = System.Globalization.DateTimeFormatInfo.CurrentInfo;
                                                if (WinInfo.DateSeparator
                                                    != System.Globalization.DateTimeFormatInfo.InvariantInfo.DateSeparator)
                                                {
                                                    l1[0]
                                                    = l1[0].Replace(WinInfo.DateSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.DateSeparator);
                                                    l2[0]
                                                    = l2[0].Replace(WinInfo.DateSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.DateSeparator);
                                                }
                                                if (WinInfo.TimeSeparator
                                                    != System.Globalization.DateTimeFormatInfo.InvariantInfo.TimeSeparator)
                                                {
                                                    l1[1]
                                                    = l1[1].Replace(WinInfo.TimeSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                                                    l2[1]
                                                    = l2[1].Replace(WinInfo.TimeSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                                                }
                                                // Only this branch writes the UTC-adjusted times
                                                // back into data. In every other path the original
                                                // strings are kept.
                                                data.timeDate
                                                    = string.Join(" ", l1);    //再生HDD先頭(UTC)
                                                data.nextRecTime
                                                    = string.Join(" ", l2);      //再生HDD最後(UTC)
                                            }
                                        }
                                        break;
                                    case (int)PlayStatus.PLAY_STATUS_REWIND: //(2):
                                    case (int)PlayStatus.PLAY_STATUS_REWIND_BULK://(5):
                                        // Rewinding reverses the check: a next time later than the
                                        // current time clears nextRecTime.
                                        if (ldateNext > ldateRec) //旧以前の場合Clientと反転
                                        {
                                            data.nextRecTime = null;
                                        }
                                        else
                                        {
                                            // The gap is measured the other way round, but the
                                            // same 13-second limit applies.
                                            TimeSpan ldiff = ldateRec - ldateNext;

                                            if (ldiff.TotalSeconds <= 13)
                                            {
                                                isVisible = false;
                                            }
                                            else
                                            {
                                                // Same separator handling as in the forward branch.
                                                string S1 = ldateRec.ToString("yyyy/MM/dd HH:mm:ss");
                                                string S2 = ldateNext.ToString("yyyy/MM/dd HH:mm:ss");
                                                string[] l1 = S1.Split(' ');
                                                string[] l2 = S2.Split(' ');

                                                System.Globalization.DateTimeFormatInfo WinInfo
                                = System.Globalization.DateTimeFormatInfo.CurrentInfo;
                                                if (WinInfo.DateSeparator
                                                    != System.Globalization.DateTimeFormatInfo.InvariantInfo.DateSeparator)
                                                {
                                                    l1[0]
                                                    = l1[0].Replace(WinInfo.DateSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.DateSeparator);
                                                    l2[0]
                                                    = l2[0].Replace(WinInfo.DateSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.DateSeparator);
                                                }
                                                if (WinInfo.TimeSeparator
                                                    != System.Globalization.DateTimeFormatInfo.InvariantInfo.TimeSeparator)
                                                {
                                                    l1[1]
                                                    = l1[1].Replace(WinInfo.TimeSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                                                    l2[1]
                                                    = l2[1].Replace(WinInfo.TimeSeparator,
                                                    System.Globalization.DateTimeFormatInfo.InvariantInfo.TimeSeparator);
                                                }
                                                data.timeDate
                                                    = string.Join(" ", l1);    //再生HDD先頭(UTC)
                                                data.nextRecTime
                                                    = string.Join(" ", l2);      //再生HDD最後(UTC)
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                lOutLog.OutputLog("[ERROR]DateTime.TryParse(data.nextRecTime, out ldateNext))",
                                    LogLevel.ERROR);
                            }
                        }
                        else
                        {
                            data.nextRecTime = null;
                        }

                        // The event is raised unless the short-gap rule has suppressed it.
                        if (isVisible)
                        {
                            if (MyUserRecordStates != null)
                            {
                                MyUserRecordStates(this, data);
                            }
                        }
                    }
                    else
                    {
                        lOutLog.OutputLog("[Error][UserView]viewNum:" + this.viewNum + " UserView_OnRecordStatus" +
                            " data.timeDate:notTime(TimeConvertError)",
                            LogLevel.ERROR); //時刻なしならイベント制御無し
                    }

                }
                else
                {
                    //時刻なし
                    if (MyUserRecordStates != null)
                    {
                        MyUserRecordStates(this, data);
                    }
                }

            }
            catch
            {
                throw;
            }

            data = null;
            #endregion 
        }

        /// <summary>
        /// Converts the ASR500 record status into OnRecordStatusArg, with enum fields cast to int,
        /// and runs the common handler on the dispatcher thread.
        /// </summary>
        private void ASR500_OnRecordStatus(object sender, ASM970.Lib.EvApi.RecordStatus data0)
        {
            if (Dispatcher.CheckAccess())
            {
                lOutLog.OutputLog("[EVENT]### ASR500_OnRecordStatus: RecType:" +
                    data0.RecType+",RecTime:" + data0.RecTime +
                    ",IsDst:"+ data0.IsDst + ",NextRecTime:"+ data0.NextRecTime +
                    ",IsDstNext:" + data0.IsDstNext, LogLevel.DEBUG);

                UserView_OnRecordStatus(this, new OnRecordStatusArg((int)data0.RecType,
                    data0.RecTime, (int)data0.IsDst,
                    data0.NextRecTime, (int)data0.IsDstNext));
            }
            else
            {
                lOutLog.OutputLog("### ASR500_OnRecordStatus: from another thread",
                    LogLevel.DEBUG);
                // Synchronous marshal: the calling thread waits until the UI thread has processed
                // the status.
                Dispatcher.Invoke(new Action<object, ASM970.Lib.EvApi.RecordStatus>(ASR500_OnRecordStatus),
                    sender, data0);
            }
        }

        /// <summary>
        /// psapi画像更新イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="data">引数</param>
        private void UserView_OnImageRefresh(object sender, NONEArgs data)
        {
            // Resets OnImageRefreshEnable to 0, then raises MyUserViewImageRefresh asynchronously.
            lOutLog.OutputLog("[EVENT][UserView]viewNum:" + this.viewNum + " psapi_OnImageRefresh",
                            LogLevel.DEBUG);

            //AVSからのコールならイベント制御しない。2016/10/25
            OnImageRefreshEnable = 0;

            if (MyUserViewImageRefresh != null)
            {

                System.Diagnostics.Trace.WriteLine("[EVENT][UserView]viewNum:" + this.viewNum + " psapi_OnImageRefresh" +
                           " : BeginInvoke call(MyUserViewImageRefresh).");
                // BeginInvoke queues the notification on the dispatcher and passes new NONEArgs
                // instead of the incoming data, so this handler returns at once.
                Dispatcher.BeginInvoke(MyUserViewImageRefresh, this, new NONEArgs());
            }

        }



        /// <summary>
        /// マウスダウンイベント呼出し関数
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">引数</param>
        private void UserView_MouseDown(object sender, OnMouseArgs e)
        {
            lOutLog.OutputLog("[EVENT][★★MouseDown!!]" + doubleClickTime, LogLevel.ERROR);
            // Null arguments are ignored. Button value 2 opens the popup menu; any other value
            // records a press.
            if (e == null)
            {
                return;
            }

            if (e.button == 2)
            {
                try
                {
                    if (MyUserViewRButtonClicked != null)
                    {
                        // Subscribers get a new OnMouseArgs copied from the incoming one.
                        OnMouseArgs data = new OnMouseArgs(e.button, e.shift, e.x, e.y);
                        this.MyUserViewRButtonClicked(this, data);
                        data = null;
                    }

                    PopupWindow ptw = new PopupWindow();
                    string sX = System.Windows.Forms.Cursor.Position.X.ToString();
                    string sY = System.Windows.Forms.Cursor.Position.Y.ToString();

                    //アクションチェック
                    System.Drawing.Rectangle sc = Screen.PrimaryScreen.Bounds;

                    // Finds the screen whose bounds contain the cursor, with edges inclusive, and
                    // falls back to the primary screen. Because the loop does not break, a point
                    // on a shared edge takes the last matching screen.
                    foreach (System.Windows.Forms.Screen d in System.Windows.Forms.Screen.AllScreens)
                    {
                        if (int.Parse(sX) >= d.Bounds.Left
                            && int.Parse(sX) <= d.Bounds.Left + d.Bounds.Width
                            && int.Parse(sY) >= d.Bounds.Top
                            && int.Parse(sY) <= d.Bounds.Top + d.Bounds.Height)
                        {
                            sc = d.Bounds;
                        }
                    }

                    // Keeps the popup inside the chosen screen. For example, with Left 0 and Width
                    // 1920, a cursor at X 1800 and a width of 300 gives 2100 >= 1920, so Left
                    // becomes 1620.
                    if (int.Parse(sX) + ptw.Width >= sc.Left + sc.Width)
                    {
                        ptw.Left = sc.Left + sc.Width - ptw.Width;
                    }
                    else
                    {
                        ptw.Left = int.Parse(sX);
                    }

                    if (int.Parse(sY) + ptw.Height >= sc.Top + sc.Height)
                    {
                        ptw.Top = sc.Top + sc.Height - ptw.Height;
                    }
                    else
                    {
                        ptw.Top = int.Parse(sY);
                    }

                    lOutLog.OutputLog("### PopupWindow:Left:" + sX + "Top:" + sY, LogLevel.ERROR);


                    // Face-related menu items are offered only on view 0 of a face-enabled,
                    // non-ASR500 view. Otherwise all four are hidden.
                    if (_isFace == true && viewNum == 0 && DeviceType != DeviceType_ASR500)
                    {
                        // The cursor position is converted to the hosted control's client
                        // coordinates and stored before the GetSelectedFaceInfo() calls that set
                        // item visibility.
                        this.m_posFaceSelect = this.windowsFormsHost1.Child.PointToClient(System.Windows.Forms.Cursor.Position);
                        ptw.setFaceVisibility(GetSelectedFaceInfo());
                        ptw.setIntelliViewVisibility(true);
                        ptw.setFaceFilterVisibility(GetSelectedFaceInfo());
                        // The KnowWho filter item also requires IsFaceKnowWho. Without it the item
                        // is hidden, even when a face is selected.
                        ptw.setKnowWhoFilterVisibility((IsFaceKnowWho == true) ? (GetSelectedFaceInfo()) : false);
                    }
                    else
                    {
                        ptw.setFaceVisibility(false);
                        ptw.setIntelliViewVisibility(false);
                        ptw.setFaceFilterVisibility(false);
                        ptw.setKnowWhoFilterVisibility(false);
                    }

                    if (_isFisheye == true && monitorWindowNumber == 1)
                    {
                        ptw.setFisheyeVisibility(true);
                    }
                    else
                    {
                        ptw.setFisheyeVisibility(false);
                    }

                    ptw.Show();

                    // Handlers are attached after Show, and popw_OnAction detaches them again when
                    // an action is chosen.
                    ptw.popupActionHandler += new EventHandler(popw_OnAction);
                    ptw.popupCloseHandler += new EventHandler(popw_OnClose);

                    // The popup is positioned a second time using ActualWidth and ActualHeight.
                    // These hold the measured size only after Show has laid out the window.
                    if (int.Parse(sX) + ptw.ActualWidth >= sc.Left + sc.Width)
                    {
                        ptw.Left = sc.Left + sc.Width - ptw.ActualWidth;
                    }
                    else
                    {
                        ptw.Left = int.Parse(sX);
                    }

                    if (int.Parse(sY) + ptw.ActualHeight >= sc.Top + sc.Height)
                    {
                        ptw.Top = sc.Top + sc.Height - ptw.ActualHeight;
                    }
                    else
                    {
                        ptw.Top = int.Parse(sY);
                    }
                    
                    // Playback, audio and IntelliView controls stay enabled and white only when
                    // monitorWindowNumber is 1. Otherwise they are disabled and greyed.
                    if (monitorWindowNumber != 1)
                    {
                        ptw.playStop.IsEnabled = false;
                        ptw.AudioRecOn.IsEnabled = false;
                        ptw.AudioRecOff.IsEnabled = false;
                        ptw.AudioSendOn.IsEnabled = false;
                        ptw.AudioSendOff.IsEnabled = false;
                        ptw.IntelliOn.IsEnabled = false;
                        ptw.IntelliOff.IsEnabled = false;

                        ptw.lblPlaybackController.Foreground = Brushes.Gray;
                        ptw.lblAudioTrans.Foreground = Brushes.Gray;
                        ptw.lblAudioRecep.Foreground = Brushes.Gray;
                        ptw.lblIntelliView.Foreground = Brushes.Gray;
                    }
                    else
                    {
                        ptw.playStop.IsEnabled = true;
                        ptw.AudioRecOn.IsEnabled = true;
                        ptw.AudioRecOff.IsEnabled = true;
                        ptw.AudioSendOn.IsEnabled = true;
                        ptw.AudioSendOff.IsEnabled = true;
                        ptw.IntelliOn.IsEnabled = true;
                        ptw.IntelliOff.IsEnabled = true;

                        ptw.lblPlaybackController.Foreground = Brushes.White;
                        ptw.lblAudioTrans.Foreground = Brushes.White;
                        ptw.lblAudioRecep.Foreground = Brushes.White;
                        ptw.lblIntelliView.Foreground = Brushes.White;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building or positioning the popup is logged and does not
                    // propagate to the event source.
                    lOutLog.OutputLog("[ERROR]UserView_MouseDown[" + ex.Message + "]" +
                                            " stackTrace[" + ex.StackTrace + "]",
                                            LogLevel.ERROR);
                }
            }
            else
            {
                lOutLog.OutputLog(
                    "[CALL][UserView]viewNum:" + this.viewNum + " UserView_MouseDown" +
                    " Button[" + e.button.ToString(CultureInfo.InvariantCulture) + "]" +
                    " Shift[" + e.shift.ToString(CultureInfo.InvariantCulture) + "]" +
                    " x[" + e.x.ToString(CultureInfo.InvariantCulture) + "]" +
                    " y[" + e.y.ToString(CultureInfo.InvariantCulture) + "]",
                    LogLevel.ERROR);

                // For non-right buttons, the pressed button and position are stored and
                // blnMouseBottunDown is set for later mouse handling in this class.
                PushedMouseButton = e.button;
                MouseDownPoint.PosX = e.x;
                MouseDownPoint.PosY = e.y;
                int picturePosition = GetPicturePosition;
                blnMouseBottunDown = true;
            }
        }

        /// <summary>
        /// Converts ASR500 mouse arguments to OnMouseArgs, casting button and shift to short, and
        /// runs UserView_MouseDown on the dispatcher thread. Invoke blocks the caller until the
        /// handler finishes.
        /// </summary>
        private void ASR500_MouseDown(object sender, ASM970.Lib.EvApi.MouseArgs e0)
        {
            if (Dispatcher.CheckAccess())
            {
                lOutLog.OutputLog("[EVENT]###" +
                    "viewNum:" + this.viewNum + ":ASR500_MouseDown call UserView_MouseDown",
                    LogLevel.ERROR);
                UserView_MouseDown(sender, new OnMouseArgs((short)e0.Button,
                    (short)e0.Shift, e0.X, e0.Y));
            }
            else
            {
                lOutLog.OutputLog("[EVENT]###Invoke ASR500_MouseDown",
                    LogLevel.DEBUG);
                Dispatcher.Invoke(new Action<object, ASM970.Lib.EvApi.MouseArgs>(ASR500_MouseDown),
                    sender, e0);
            }
        }

        /// <summary>
        /// ポップアップウィンドウイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">引数</param>
        public void popw_OnAction(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("[EVENT]### popw_OnAction:");
            // The handlers are removed before Close, so closing the popup does not call back into
            // this control.
            PopupWindow ptw = (PopupWindow)sender;
            ptw.popupActionHandler -= new EventHandler(this.popw_OnAction);
            ptw.popupCloseHandler -= new EventHandler(this.popw_OnClose);
            ptw.Close();
            // The action type is read from the popup after it has been closed. A value of -1 means
            // no action was chosen.
            int actionType = ptw.getActionType();
            ptw = null;

            if (actionType != -1)
            {
                System.Diagnostics.Trace.WriteLine("### popw_OnAction: call MyPopupMenu");
                // Passes the chosen action to MyPopupMenu. It is called only when actionType is
                // not -1.
                MyPopupMenu(this, actionType);
            }
            sender = null;
            e = null;
        }
        #endregion
    }
}
