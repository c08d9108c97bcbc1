/*
 * Turns mouse input from the hosted video control and from the ASR callbacks into view behaviour,
 * and keeps the view's layout and title overlays in step with its size. A single click is not
 * handled when it arrives; it is stored and handed to doubleClickTimer, while double clicks and
 * wheel moves are passed to this view's subscribers. A left-button drag draws a rubber-band box,
 * and opeGetPositoion with its X and Y helpers turns the dragged rectangle into
 * standard-resolution coordinates. The ASR500_ handlers move calls made on other threads onto the
 * Dispatcher thread before reaching the shared handlers. On resize the view lays out its borders
 * and hosts and redraws three title lines, retrying failed draws through per-title
 * DispatcherTimers. The properties pass connection settings on to the UserPsapi child of
 * windowsFormsHost1 and to userEvAPI.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using ASM970.Lib.ipropsapi;
using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.WriteLog;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using ASM970.monitor.InformationBar;
using ASM970.monitor.WriteLog;
using ASM970.Lib.EvApi;
using System.Threading;
using System.Linq.Expressions;
using ASM970.Lib.XML;

namespace ASM970.monitor.ImageWindow
{
    public partial class UserView : System.Windows.Controls.UserControl, IDisposable
    {
        #region USERVIEW EVENT

        #region ### PopupWindow Event ################################################################################
        /// <summary>
        /// Close event of the popup window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void popw_OnClose(object sender, EventArgs e)
        {
            // The sender is cast directly to PopupWindow, so this handler throws
            // InvalidCastException if it is ever wired to any other event source.
            Trace.WriteLine("[EVENT]### popw_OnClose:");

            var popw = (PopupWindow)sender;
            // The action handler is detached before Close so the closing window can no longer call
            // popw_OnAction, and its delegate list no longer holds a reference back to this
            // UserView.
            popw.popupActionHandler -= this.popw_OnAction;  // add monitorserver take sequence. 2015-02-19
            // 子Windowを閉じる
            popw.Close();
            // This clears only the local variable; it has no effect on the window object or on any
            // other reference to it.
            popw = null;
        }
        #endregion

        #region ### PSAPI Mouse Callback Event #######################################################################
        #region CUSTOMIZE 2013-04-06
        /// <summary>
        /// [Event]Mouse callback process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void psapi_MouseUp(object sender, OnMouseArgs e)
        {
            // psapi_MouseUp does not act on the click here. It copies the button, shift and
            // position into the eTemp field and starts doubleClickTimer, so the click is dealt
            // with later, when that timer fires. In the meantime UserView_DblClick can set
            // isDoubleClick. Because a fresh copy is stored, the deferred work does not depend on
            // the callback's own argument object.
            lOutLog.OutputLog("[EVENT][UserView]viewNum:" + viewNum + " psapi_MouseUp", LogLevel.LOG_LEVEL_DEBUG);
            //ダブルクリック(psapi_DblClick)とシングルクリック(psapi_MouseUp)判定はOS任せでは上手く判定してくれないことがある為、自前で判定する。
            eTemp = new OnMouseArgs(e.button, e.shift, e.x, e.y);  // Bug.6665 2014.11/06
            //お気に入り機能実装に伴いマウス判定の為のディレイを入れる。
            //ダブルクリックの場合はイベントを無視する。
            doubleClickTimer.Start();
            // Assigning null drops only this method's parameter; the caller's object and the eTemp
            // copy are left as they were.
            e = null; // Bug.6665 2014.11/06
        }

        /// <summary>
        /// [ASR用]マウスの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ASR500_MouseUp(object sender, MouseArgs e) //program id 20150201 mod
        {
            #region Bug.8845
            //Bug.8845 2014.12/25 マルチスレッドによるExceptionが発生する為、修正。
            if (this.Dispatcher.CheckAccess())
            {
                // On the dispatcher thread, the ASR MouseArgs are turned into OnMouseArgs with
                // Button and Shift cast to short, so ASR clicks take the same deferred
                // single-click path as the hosted control. When called on another thread, the else
                // branch re-enters this same method through Dispatcher.Invoke. CheckAccess is then
                // true there, and the calling thread blocks until the click has been handled.
                lOutLog.OutputLog("[EVENT]###viewNum:" + viewNum + ":ASR500_MouseUp call psapi_MouseUp", LogLevel.LOG_LEVEL_DEBUG);
                psapi_MouseUp(sender, new OnMouseArgs((short)e.Button, (short)e.Shift, e.X, e.Y));
            }
            else
            {
                //委譲する前に別スレッドへ投げる為、とりあえず匿名委譲
                this.Dispatcher.Invoke(new Action<object, MouseArgs>(ASR500_MouseUp), new object[] { sender, e });
            }
            #endregion
        }

        #endregion
        /// <summary>
        /// [Method]座標補正
        /// </summary>
        /// <param name="e"></param>
        private ClsDragZoom opeGetPositoion(OnMouseArgs e)
        {
            // When e is null, the ClsDragZoom comes back without its start and end positions
            // assigned. Otherwise StartPosition and EndPosition are filled, in standard-resolution
            // units, from the press point in MouseDownPoint and the release point in e.
            var ret = new ClsDragZoom();

            if (e != null)
            {
                // The clamping and offset steps below write into MouseDownPoint and e themselves.
                // After this call both hold corrected or picture-relative values, not the raw
                // mouse positions.
                lOutLog.OutputLog("[CALL][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " opeGetPositoion", LogLevel.LOG_LEVEL_NORMAL);


                // detect area select: start 2014.12.02
                if (QuadPTZSelectAreaVisible && (0 <= QuadPTZSelectArea))
                {
                    // When the quad selection frame is shown, QuadPTZSelectArea picks one quarter
                    // of the picture rectangle, and both drag points are pushed back onto that
                    // quarter's inner edges. Going by which bounds each branch moves to the
                    // midpoint, 0 is upper-left, 1 upper-right, 2 lower-left and 3 lower-right.
                    // Only the bound facing the centre is enforced here; the outer picture edges
                    // are handled later. Any other value leaves the points unchanged.
                    int width = PicturePosBottomX - PicturePosTopX;
                    int height = PicturePosBottomY - PicturePosTopY;
                    int mouse_down_x = PicturePosTopX;
                    int mouse_down_y = PicturePosTopY;
                    int mouse_up_x = PicturePosBottomX;
                    int mouse_up_y = PicturePosBottomY;

                    if (QuadPTZSelectArea == 0)
                    {
                        // Quarter 0 caps X and Y at the midpoint. Example: picture X from 100 to
                        // 500 gives width 400 and a limit of 100 + 200 = 300, so a release at x =
                        // 420 becomes 300 while a press at x = 150 is kept.
                        mouse_up_x = mouse_down_x + (width / 2);
                        mouse_up_y = mouse_down_y + (height / 2);

                        if (mouse_up_x < MouseDownPoint.PosX)
                        {
                            MouseDownPoint.PosX = mouse_up_x;
                        }
                        if (mouse_up_x < e.x)
                        {
                            e.x = mouse_up_x;
                        }
                        if (mouse_up_y < MouseDownPoint.PosY)
                        {
                            MouseDownPoint.PosY = mouse_up_y;
                        }
                        if (mouse_up_y < e.y)
                        {
                            e.y = mouse_up_y;
                        }
                    }
                    else if (QuadPTZSelectArea == 1)
                    {
                        // Quarter 1 raises the lowest allowed X to the midpoint and caps Y at the
                        // midpoint, pinning both points into the upper-right quarter.
                        mouse_down_x = mouse_down_x + (width / 2);
                        mouse_up_y = mouse_down_y + (height / 2);

                        if (MouseDownPoint.PosX < mouse_down_x)
                        {
                            MouseDownPoint.PosX = mouse_down_x;
                        }
                        if (e.x < mouse_down_x)
                        {
                            e.x = mouse_down_x;
                        }
                        if (mouse_up_y < MouseDownPoint.PosY)
                        {
                            MouseDownPoint.PosY = mouse_up_y;
                        }
                        if (mouse_up_y < e.y)
                        {
                            e.y = mouse_up_y;
                        }
                    }
                    else if (QuadPTZSelectArea == 2)
                    {
                        // Quarter 2 caps X at the midpoint and raises the lowest allowed Y to it,
                        // pinning both points into the lower-left quarter.
                        mouse_up_x = mouse_down_x + (width / 2);
                        mouse_down_y = mouse_down_y + (height / 2);

                        if (mouse_up_x < MouseDownPoint.PosX)
                        {
                            MouseDownPoint.PosX = mouse_up_x;
                        }
                        if (mouse_up_x < e.x)
                        {
                            e.x = mouse_up_x;
                        }
                        if (MouseDownPoint.PosY < mouse_down_y)
                        {
                            MouseDownPoint.PosY = mouse_down_y;
                        }
                        if (e.y < mouse_down_y)
                        {
                            e.y = mouse_down_y;
                        }
                    }
                    else if (QuadPTZSelectArea == 3)
                    {
                        // Quarter 3 raises both lower bounds to the midpoint, so both points stay
                        // in the lower-right quarter.
                        mouse_down_x = mouse_down_x + (width / 2);
                        mouse_down_y = mouse_down_y + (height / 2);

                        if (MouseDownPoint.PosX < mouse_down_x)
                        {
                            MouseDownPoint.PosX = mouse_down_x;
                        }
                        if (e.x < mouse_down_x)
                        {
                            e.x = mouse_down_x;
                        }
                        if (MouseDownPoint.PosY < mouse_down_y)
                        {
                            MouseDownPoint.PosY = mouse_down_y;
                        }
                        if (e.y < mouse_down_y)
                        {
                            e.y = mouse_down_y;
                        }
                    }
                    Trace.WriteLine("### opeGetPositoion : correct position inside SelectArea Frame." + "  DownPoint[" + MouseDownPoint.PosX.ToString() + ", " + MouseDownPoint.PosY.ToString() + "]  UpPoint[" + e.x.ToString() + ", " + e.y.ToString() + "]");
                }
                // detect area select: end 2014.12.02

                var Start = new Position(); //開始ポジション
                var End = new Position(); //終了ポジション

                // PictureFitMode 1 treats the whole host control as the picture and scales against
                // its actual size. Any other mode first turns each point into an offset inside the
                // PicturePosTop..Bottom rectangle and scales against that rectangle's width and
                // height.
                if (PictureFitMode == 1)
                {
                    // process for enable to VIPS size bigger than orginal size.
                    if (MouseDownPoint.PosX < e.x)
                    {
                        // The smaller X of press and release always feeds Start, so a
                        // right-to-left drag yields the same rectangle as a left-to-right one.
                        Start.PosX = opeGetPositoionX(MouseDownPoint.PosX, (int)windowsFormsHost1.ActualWidth);
                        End.PosX = opeGetPositoionX(e.x, (int)windowsFormsHost1.ActualWidth);
                    }
                    else
                    {
                        Start.PosX = opeGetPositoionX(e.x, (int)windowsFormsHost1.ActualWidth);
                        End.PosX = opeGetPositoionX(MouseDownPoint.PosX, (int)windowsFormsHost1.ActualWidth);
                    }

                    // Y is ordered the same way, with the smaller of the press and release Y
                    // feeding Start.
                    if (MouseDownPoint.PosY < e.y)
                    {
                        Start.PosY = opeGetPositoionY(MouseDownPoint.PosY, (int)windowsFormsHost1.ActualHeight);
                        End.PosY = opeGetPositoionY(e.y, (int)windowsFormsHost1.ActualHeight);
                    }
                    else
                    {
                        Start.PosY = opeGetPositoionY(e.y, (int)windowsFormsHost1.ActualHeight);
                        End.PosY = opeGetPositoionY(MouseDownPoint.PosY, (int)windowsFormsHost1.ActualHeight);
                    }
                }
                else
                {
                    // The picture rectangle's size here is the divisor for scaling, and also the
                    // clamp value for a point past the far edge.
                    int width = PicturePosBottomX - PicturePosTopX;
                    int height = PicturePosBottomY - PicturePosTopY;
                    // process for disable to VIPS size bigger than orginal size.
                    if (MouseDownPoint.PosX < e.x)
                    {
                        // START X
                        if (MouseDownPoint.PosX < PicturePosTopX)
                        {
                            // A press left of the picture snaps to offset 0; otherwise it becomes
                            // its distance from PicturePosTopX.
                            MouseDownPoint.PosX = 0;
                        }
                        else
                        {
                            MouseDownPoint.PosX -= PicturePosTopX;
                        }
                        // END X
                        if (e.x > PicturePosBottomX)
                        {
                            // A release beyond the right edge clamps to the full width. Example:
                            // picture X from 100 to 500 (width 400), press 50, release 300. The
                            // offsets become 0 and 200, which scale to 0 and 200 * StdResX / 400,
                            // half of StdResX.
                            e.x = width;
                        }
                        else
                        {
                            e.x -= PicturePosTopX;
                        }

                        Start.PosX = opeGetPositoionX(MouseDownPoint.PosX, width);
                        End.PosX = opeGetPositoionX(e.x, width);
                    }
                    else
                    {
                        // START X
                        if (e.x <= PicturePosTopX)
                        {
                            // In a right-to-left drag the release is the left end, so here e.x is
                            // the value snapped to 0 or shifted, and the press point is the one
                            // clamped to the width.
                            e.x = 0;
                        }
                        else
                        {
                            e.x -= PicturePosTopX;
                        }
                        // END X
                        if (MouseDownPoint.PosX >= PicturePosBottomX)
                        {
                            MouseDownPoint.PosX = width;
                        }
                        else
                        {
                            MouseDownPoint.PosX -= PicturePosTopX;
                        }

                        Start.PosX = opeGetPositoionX(e.x, width);
                        End.PosX = opeGetPositoionX(MouseDownPoint.PosX, width);
                    }

                    if (MouseDownPoint.PosY < e.y)
                    {
                        // START Y
                        if (MouseDownPoint.PosY <= PicturePosTopY)
                        {
                            // Y follows the same steps as X, using PicturePosTopY,
                            // PicturePosBottomY and the picture height.
                            MouseDownPoint.PosY = 0;
                        }
                        else
                        {
                            MouseDownPoint.PosY -= PicturePosTopY;
                        }
                        // END Y
                        if (e.y >= PicturePosBottomY)
                        {
                            e.y = height;
                        }
                        else
                        {
                            e.y -= PicturePosTopY;
                        }

                        Start.PosY = opeGetPositoionY(MouseDownPoint.PosY, height);
                        End.PosY = opeGetPositoionY(e.y, height);
                    }
                    else
                    {
                        // START Y
                        if (e.y <= PicturePosTopY)
                        {
                            // In a bottom-to-top drag the release is the upper end, so e.y is
                            // snapped to 0 or shifted, and the press point is clamped to the
                            // height.
                            e.y = 0;
                        }
                        else
                        {
                            e.y -= PicturePosTopY;
                        }
                        // END Y
                        if (MouseDownPoint.PosY >= PicturePosBottomY)
                        {
                            MouseDownPoint.PosY = height;
                        }
                        else
                        {
                            MouseDownPoint.PosY -= PicturePosTopY;
                        }

                        Start.PosY = opeGetPositoionY(e.y, height);
                        End.PosY = opeGetPositoionY(MouseDownPoint.PosY, height);
                    }
                }
                //戻り値を作る
                ret.StartPosition = Start; //開始ポジション
                ret.EndPosition = End; //終了ポジション
            }
            return ret;
        }

        /// <summary>
        /// [Method]X座標補正
        /// </summary>
        /// <param name="PointX"></param>
        /// <param name="Width"></param>
        /// <returns></returns>
        private int opeGetPositoionX(int PointX, int Width)
        {
            lOutLog.OutputLog("[CALL][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " opeGetPositoionX PointX[" + PointX.ToString(CultureInfo.InvariantCulture) + "] Width[" + Width.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.LOG_LEVEL_NORMAL);

            // A zero width would divide by zero, so in that case the point is returned unscaled
            // and unclamped.
            if (Width == 0)
            {
                return PointX;
            }

            // Multiplying before dividing in integer arithmetic keeps precision but truncates
            // toward zero. PointX 100 with Width 400 gives StdResX / 4 rounded down. The result is
            // then held to 0..StdResX-1, so a point exactly at Width, which maps to StdResX,
            // becomes StdResX-1.
            int ret = PointX * StdResX / Width;
            if (ret < 0)
            {
                ret = 0;
            }
            if (ret >= StdResX)
            {
                ret = StdResX - 1;
            }

            lOutLog.OutputLog("[CALL][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " opeGetPositoionX PointX[" + PointX.ToString(CultureInfo.InvariantCulture) + "] Width[" + Width.ToString(CultureInfo.InvariantCulture) + "] AfterPointX[" + ret.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.LOG_LEVEL_NORMAL);
            return ret;
        }

        /// <summary>
        /// [Method]Y座標補正
        /// </summary>
        /// <param name="PointY"></param>
        /// <param name="Height"></param>
        /// <returns></returns>
        private int opeGetPositoionY(int PointY, int Height)
        {
            lOutLog.OutputLog("[CALL][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " opeGetPositoionY PointY[" + PointY.ToString(CultureInfo.InvariantCulture) + "] Height[" + Height.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.LOG_LEVEL_NORMAL);

            // As in the X helper, a zero height returns the point unscaled, avoiding division by
            // zero.
            if (Height == 0)
            {
                return PointY;
            }

            // The target height starts as StdResYNormal and is replaced by StdResYWide only when
            // the aspect test below passes. X always uses StdResX; only Y depends on the aspect.
            int ret = StdResYNormal;

            // pw and ph are the picture rectangle's size, falling back to ImageWidth and
            // ImageHeight when the rectangle is empty along that axis. They matter only when no
            // image resolution is known.
            int pw = PicturePosBottomX - PicturePosTopX;
            if (pw == 0)
            {
                pw = (int)ImageWidth;
            }
            int ph = PicturePosBottomY - PicturePosTopY;
            if (ph == 0)
            {
                ph = (int)ImageHeight;
            }
            //image resolution for Magnifying drag-zoom
            //iProport drag-zoom process.
            int rw = ImageResolutionWidth;
            int rh = ImageResolutionHeight;
            // A zero or negative image resolution falls back to the picture size worked out just
            // above.
            if (rw <= 0)
            {
                rw = pw;
            }
            if (rh <= 0)
            {
                rh = ph;
            }
            // The 16:9 test compares integer quotients, so it allows small differences. 1920x1080
            // gives 120 and 120, and so does 1920x1088. 640x480 gives 40 and 53, which keeps the
            // normal height.
            if (((rw) / 16) == ((rh) / 9))
            {
                // 1920 : 1080
                // 1280 : 720
                ret = StdResYWide;
            }

            // Same truncating scale as X, but into 0..ret-1, where ret is the height chosen above.
            var retY = PointY * ret / Height;
            if (retY < 0)
            {
                retY = 0;
            }
            if (retY >= ret)
            {
                retY = ret - 1;
            }

            lOutLog.OutputLog("[CALL][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " opeGetPositoionY PointY[" + PointY.ToString(CultureInfo.InvariantCulture) + "] Height[" + Height.ToString(CultureInfo.InvariantCulture) + "] AfterPointY[" + retY.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.LOG_LEVEL_NORMAL);
            return retY;
        }
        #endregion

        #region ### Mouse Event (PSAPI) #############################################################################
        /// <summary>
        /// マウス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserView_MouseMove(object sender, OnMouseArgs e)
        {
            // UserView_MouseMove draws the drag rectangle while the button is held. It returns
            // without drawing unless the drag-zoom model list exists, Model is non-empty,
            // SelectState is 1 or 3, and blnMouseBottunDown is set.
            if (e != null)
            {
                if ((null == IproForDragzoom) || String.IsNullOrEmpty(Model))
                {
                    return;
                }

                //monitorweb2では、モニタリング画面でドラッグズーム可能
                if ((SelectState != 1) && (SelectState != 3))
                {
                    return;
                }

                if (blnMouseBottunDown == false)
                {
                    return;
                }

                // Dragging is allowed only when DigitalZoom is 10 and no error mark is visible. In
                // addition, either the background image state is Normal and Model is listed in
                // IproForDragzoom, or the view is in fisheye mode with a non-zero crop style.
                Boolean CheckDragStat = false;
                if ((DigitalZoom == 10) && (ErrorMarkVisible != Visibility.Visible) && (getPlayIconState == (int)BackgroundImageExists.Normal) && IproForDragzoom.Contains(Model))
                {
                    //Digital zoom取り込み制御検討 20130330
                    CheckDragStat = true;
                }
                else if ((DigitalZoom == 10) && (ErrorMarkVisible != Visibility.Visible) && IsFisheyeMode() && GetFCropStyle() != 0)
                {
                    CheckDragStat = true;
                }

                // Only button value 1 draws; any other button falls through and leaves the current
                // box as it is.
                if (CheckDragStat == true && e.button == 1)  // Movement -> 左button click
                {
                    //Drag zoom
                    lOutLog.OutputLog("[EVENT][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " UserView_MouseMove Button[" + e.button.ToString(CultureInfo.InvariantCulture) + "] Shift[" + e.shift.ToString(CultureInfo.InvariantCulture) + "] x[" + e.x.ToString(CultureInfo.InvariantCulture) + "] y[" + e.y.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.LOG_LEVEL_DEBUG);

                    // The rectangle runs from the recorded press point to the current pointer
                    // position, in the same screen-pixel space as the PicturePos bounds.
                    var StartPosition = MouseDownPoint;
                    var EndPosition = new Position()
                    {
                        PosX = e.x,
                        PosY = e.y
                    };

                    //fisheye camera check. 20140225 bug#4983
                    if (!IsDragZoomForFisheyeCamera())
                    {
                        // When IsDragZoomForFisheyeCamera returns false, no box is drawn for this
                        // move.
                        return;
                    }

                    // The bounds are copied into locals so the quarter narrowing below confines
                    // only this drawing and leaves the PicturePos values untouched.
                    var PicPosTobX = PicturePosTopX;
                    var PicPosBtmX = PicturePosBottomX;
                    var PicPosTopY = PicturePosTopY;
                    var PicPosBtmY = PicturePosBottomY;

                    // QuadPTZ Select AREA
                    if (QuadPTZSelectAreaVisible && (0 <= QuadPTZSelectArea))
                    {
                        // This uses the same quarter numbering as opeGetPositoion. Here the local
                        // bounds shrink to one quarter, so both the box and its range check below
                        // stay inside that quarter.
                        int width = PicturePosBottomX - PicturePosTopX;
                        int height = PicturePosBottomY - PicturePosTopY;

                        if (QuadPTZSelectArea == 0)
                        {
                            PicPosBtmX = PicPosTobX + (width / 2);
                            PicPosBtmY = PicPosTopY + (height / 2);
                        }
                        else if (QuadPTZSelectArea == 1)
                        {
                            PicPosTobX = PicPosTobX + (width / 2);
                            PicPosBtmY = PicPosTopY + (height / 2);
                        }
                        else if (QuadPTZSelectArea == 2)
                        {
                            PicPosBtmX = PicPosTobX + (width / 2);
                            PicPosTopY = PicPosTopY + (height / 2);
                        }
                        else if (QuadPTZSelectArea == 3)
                        {
                            PicPosTobX = PicPosTobX + (width / 2);
                            PicPosTopY = PicPosTopY + (height / 2);
                        }
                    }

                    // Each edge test moves a point onto the bound only when the drag crosses it.
                    // If the press is outside and the pointer inside, the press moves to the edge;
                    // if the press is inside and the pointer outside, the pointer moves. Example:
                    // X bounds 100..500, press 50, pointer 300, so the press becomes 100. When
                    // both are outside on the same side nothing moves, and the range check below
                    // refuses the box.
                    if (StartPosition.PosX < PicPosTobX)
                    {
                        if (EndPosition.PosX > PicPosTobX)
                        {
                            StartPosition.PosX = PicPosTobX + 0;
                        }
                    }
                    else
                    {
                        if (EndPosition.PosX < PicPosTobX)
                        {
                            EndPosition.PosX = PicPosTobX + 0;
                        }
                    }
                    if (StartPosition.PosX > PicPosBtmX)
                    {
                        if (EndPosition.PosX < PicPosBtmX)
                        {
                            StartPosition.PosX = PicPosBtmX + 0;
                        }
                    }
                    else
                    {
                        if (EndPosition.PosX > PicPosBtmX)
                        {
                            EndPosition.PosX = PicPosBtmX + 0;
                        }
                    }
                    if (StartPosition.PosY < PicPosTopY)
                    {
                        if (EndPosition.PosY > PicPosTopY)
                        {
                            StartPosition.PosY = PicPosTopY + 0;
                        }
                    }
                    else
                    {
                        if (EndPosition.PosY < PicPosTopY)
                        {
                            EndPosition.PosY = PicPosTopY + 0;
                        }
                    }
                    if (StartPosition.PosY > PicPosBtmY)
                    {
                        if (EndPosition.PosY < PicPosBtmY)
                        {
                            StartPosition.PosY = PicPosBtmY + 0;
                        }
                    }
                    else
                    {
                        if (EndPosition.PosY > PicPosBtmY)
                        {
                            EndPosition.PosY = PicPosBtmY + 0;
                        }
                    }

                    // The lengths are made positive and the ends swapped so that lineStart is
                    // never greater than lineEnd, whatever direction the drag took.
                    var lineLenX = EndPosition.PosX - StartPosition.PosX;
                    var lineLenY = EndPosition.PosY - StartPosition.PosY;
                    int lineStartX = StartPosition.PosX;
                    int lineStartY = StartPosition.PosY;
                    int lineEndX = EndPosition.PosX;
                    int lineEndY = EndPosition.PosY;
                    if (lineLenX < 0)
                    {
                        lineLenX = lineLenX * -1;
                        lineEndX = lineStartX;
                        lineStartX = EndPosition.PosX;
                    }
                    if (lineLenY < 0)
                    {
                        lineLenY = lineLenY * -1;
                        lineEndY = lineStartY;
                        lineStartY = EndPosition.PosY;
                    }
                    // Rev.3416 2013.04.01
                    // PTZトレースマスク
                    int _ret = -1;
                    // No box is drawn if either side is shorter than 5 pixels or any part lies
                    // outside the bounds. A click without movement, or a tiny jitter, therefore
                    // shows no rectangle.
                    if ((lineLenX >= 5) && (lineLenY >= 5) && (lineStartX >= PicPosTobX) && (lineEndX <= (PicPosBtmX)) && (lineStartY >= PicPosTopY) && (lineEndY <= (PicPosBtmY)))
                    {
                        // Box slot 1 is drawn with the ASM_REC type. Box1IsVisible is set only
                        // when BoxOperation returns 0; on failure the flag keeps whatever value it
                        // had.
                        _ret = BoxOperation(1, (int)BOXOPERATION_BOXTYPE.ASM_REC, 0x00FFFFFF, 3, lineStartX, lineStartY, lineEndX, lineEndY);
                        if (_ret == 0)
                        {
                            Box1IsVisible = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region ### DblClick Event #################################################################################
        /// <summary>
        /// マウスのダブルクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserView_DblClick(object sender, OnMouseArgs e)
        {
            // isDoubleClick is set and the event raised only when MyUserDblClicked has a
            // subscriber; with none, the flag is left unchanged.
            if (MyUserDblClicked != null)
            {
                isDoubleClick = true;
                MyUserDblClicked(this, e);
            }
        }

        /// <summary>
        /// [ASR用]ダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e0"></param>
        private void ASR500_DblClick(object sender, MouseArgs e0) //program id 20150201 mod
        {
            //Bug.8845 2014.12/25 マルチスレッドによるExceptionが発生する為、修正。
            if (this.Dispatcher.CheckAccess())
            {
                // This follows the same pattern as ASR500_MouseUp. Calls from other threads
                // re-enter through a blocking Dispatcher.Invoke, and on the UI thread the ASR
                // arguments are turned into OnMouseArgs for UserView_DblClick.
                lOutLog.OutputLog("[EVENT}###viewNum:" + viewNum + ":ASR500_DblClick call UserView_DblClick", LogLevel.LOG_LEVEL_DEBUG);
                UserView_DblClick(sender, new OnMouseArgs((short)e0.Button, (short)e0.Shift, e0.X, e0.Y));
            }
            else
            {
                //委譲する前に別スレッドへ投げる為、とりあえず匿名委譲
                this.Dispatcher.Invoke(new Action<object, MouseArgs>(ASR500_DblClick), new object[] { sender, e0 });
            }
        }

        #endregion

        #region ### MouseWheel Event ################################################################################
        /// <summary>
        /// Mouse wheel Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserView_MouseWheel(object sender, OnMouseWArgs e)
        {
            //log
            lOutLog.OutputLog("[EVENT][UserView]viewNum:" + viewNum.ToString(CultureInfo.InvariantCulture) + " UserView_MouseWheel Button[" + e.button.ToString(CultureInfo.InvariantCulture) + "] Shift[" + e.shift.ToString(CultureInfo.InvariantCulture) + "] wheel[" + e.wheel.ToString(CultureInfo.InvariantCulture) + "] x[" + e.x.ToString(CultureInfo.InvariantCulture) + "] y[" + e.y.ToString(CultureInfo.InvariantCulture) + "]", LogLevel.LOG_LEVEL_DEBUG);

            // Wheel input is passed on only when DigitalZoom is 10; otherwise it is dropped after
            // being logged.
            if (DigitalZoom == 10)
            {
                // e.x and e.y are taken as screen coordinates, and PointFromScreen turns them into
                // positions in windowsFormsHost1's own coordinate space.
                System.Windows.Point point = new System.Windows.Point();
                point.X = e.x;
                point.Y = e.y;
                //pointは親のUserView.xaml上のスクリーンサイズ"Dummy_Button"の座標
                System.Windows.Point allpoint = windowsFormsHost1.PointFromScreen(point);
                // The edges are exclusive. For a host 640 wide, X must lie strictly between 0 and
                // 640, so a point exactly on the border is treated as outside and not passed on.
                if ((0 < allpoint.X) && (allpoint.X < windowsFormsHost1.ActualWidth) && (0 < allpoint.Y) && (allpoint.Y < (windowsFormsHost1.ActualHeight)))
                {
                    if (MyUserViewMouseWheel != null)
                    {
                        MyUserViewMouseWheel(this, e);
                    }
                }
            }
            // Clearing the parameter affects only this method; any subscriber that kept the
            // argument object still has it.
            e = null;
        }

        /// <summary>
        /// [ASR用]マウスホイールの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ASR500_MouseWheel(object sender, MouseArgs e) //program id 20150201 mod
        {
            //Bug.8845 2014.12/25 マルチスレッドによるExceptionが発生する為、修正。
            if (this.Dispatcher.CheckAccess())
            {
                // Button, Shift and Wheel are cast to short to build OnMouseWArgs. Calls from
                // other threads are sent through the blocking Dispatcher.Invoke below, as in the
                // other ASR handlers.
                lOutLog.OutputLog("[EVENT]###:ASR500_MouseWheel call UserView_MouseWheel", LogLevel.LOG_LEVEL_DEBUG);
                UserView_MouseWheel(sender, new OnMouseWArgs(((short)e.Button), ((short)e.Shift), ((short)e.Wheel), e.X, e.Y));
            }
            else
            {
                //委譲する前に別スレッドへ投げる為、とりあえず匿名委譲
                this.Dispatcher.Invoke(new Action<object, MouseArgs>(ASR500_MouseWheel), new object[] { sender, e });
            }
        }

        #endregion

        #endregion

        #region ### Bgw Event ########################################
        /// <summary>
        /// Background worker start.
        /// </summary>
        public void bgw_start()
        {
            // BackgroundWorker.RunWorkerAsync throws InvalidOperationException while the worker is
            // busy. bgw_start must therefore not be called again until bgw_RunWorkerCompleted has
            // run.
            lOutLog.OutputLog("[UserView]ViewNum:" + viewNum + " bgw_start", LogLevel.LOG_LEVEL_NORMAL);
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Background worker complete Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The completion arguments go to BgwCompleted unchanged. BackgroundWorker raises this
            // event through the context captured when it started, which is the UI thread when
            // bgw_start was called there.
            lOutLog.OutputLog("[EVENT][UserView]ViewNum:" + viewNum + " bgw_RunWorkerCompleted", LogLevel.LOG_LEVEL_NORMAL);
            if (BgwCompleted != null)
            {
                BgwCompleted(this, e);
            }
        }

        /// <summary>
        /// Background worker process for Only for make function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            //このbackgroundworkerではUserViewの初期化が遅い為に処理を遅くする
            BackgroundWorker worker = sender as BackgroundWorker;
            // Only the bgw instance waits; any other worker wired to this handler finishes at
            // once. The 500 ms sleep runs on a pool thread, so the UI stays responsive while
            // BgwCompleted is held back.
            if (worker != null && worker.Equals(bgw))
            {
                System.Threading.Thread.Sleep(500);
            }
        }
        #endregion

        #region ### OSD関係 #####################################################################################################

        /// <summary>
        /// [Event]Size Change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UsrView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lOutLog.OutputLog("[EVENT][UserView]viewNum:" + viewNum + " UsrView_SizeChanged" + " e.NewSize.Width:[" + e.NewSize.Width + "]" + " e.NewSize.Height:[" + e.NewSize.Height + "]", LogLevel.LOG_LEVEL_NORMAL);

            //枠と文字列のために >>> 
            this.viewBorder.Height = e.NewSize.Height;
            // The outer border takes the full new size; the inner elements below subtract fixed
            // margins from it.
            this.viewBorder.Width = e.NewSize.Width;

            this.AlarmBorder.Height = e.NewSize.Height - 4;
            this.AlarmBorder.Width = e.NewSize.Width - 4;
            //20130207 動態対応
            this.UsrViewTitle.Width = e.NewSize.Width - 4 - 4;

            // Worked layout for a new size of 320 x 240: AlarmBorder 316 x 236, title width 312,
            // both hosts 312 x 215, Dummy_Button 312 x 232. The hosts lose 25 in height, against 8
            // for Dummy_Button.
            this.windowsFormsHost1.Height = e.NewSize.Height - 21 - 4;
            this.windowsFormsHost1.Width = e.NewSize.Width - 8;
            this.Dummy_Button.Height = e.NewSize.Height - 4 - 4;
            this.Dummy_Button.Width = e.NewSize.Width - 8; //変更Bug.6899 2014.11/08

            // 2013.04.23
            this.windowsFormsHost2.Height = e.NewSize.Height - 21 - 4;
            this.windowsFormsHost2.Width = e.NewSize.Width - 8;

            // <<<
            //20130305 ASR用のlabelの再表示追加
            if (DeviceType != DeviceType_ASR500 && !(windowsFormsHost1.Child == null))
            {
                //カメラタイトルなど>>>
                for (int TitleNo = 1; TitleNo < 4; TitleNo++)
                {
                    // Titles are redrawn only for non-ASR devices whose host has a child; reading
                    // DeviceType here also reads the value back from that child. TitleNo runs 1 to
                    // 3, and an empty title is skipped without touching its retry counter.
                    string StrTitle = GetTitle(TitleNo);
                    if (string.IsNullOrEmpty(StrTitle) == false)
                    {
                        // Each title's y position is the host height minus (5 + osdFontSize) times
                        // (4 - TitleNo). With a host height of 215 and a font size of 12, titles
                        // 1, 2 and 3 sit at 164, 181 and 198, 17 pixels apart. The Height just
                        // assigned is used, not the laid-out ActualHeight.
                        lOutLog.OutputLog("[Call][UserView]viewNum:" + viewNum + " UsrView_SizeChanged" + " this.windowsFormsHost1.Height:[" + this.windowsFormsHost1.Height + "]", LogLevel.LOG_LEVEL_NORMAL);

                        //20130206 動態対応
                        int TextHeight = (int)(this.windowsFormsHost1.Height) - ((5 + osdFontSize) * (4 - TitleNo));


                        //タイトルは3行の場合に下から準に表示されるので、3行表示での標示位置に合わされている。
                        //2行のときは1行上にずれないと正しい表示にならない。
                        //1行の場合は2行上にずれる必要がある。
                        //以上のように調整して最終行でも正しい表示になるようにしている。
                        int ret = TitleOperation(TitleNo, 1, StrTitle, 0, TextHeight, 0, "Arial", osdFontSize, 0x00FFFFFF, 0, 0);

                        // A non-zero return is reduced to statuscodeNumber as (ret / 10000000) *
                        // 1000 + ret % 1000. For example, ret = -10000003 gives -1000 + -3 =
                        // -1003. Only that code schedules a retry; any other failure is dropped,
                        // and the counter is left as it was.
                        if (ret != 0)
                        {
                            int statuscodeNumber = ((ret / 10000000) * 1000) + (ret % 1000);
                            if (statuscodeNumber == -1003)//RefWaitProcFailed
                            {
                                // The OSDInfo stored in the timer's Tag carries this text and this
                                // y position, so the retry redraws the same title at the same
                                // place. Setting the counter to 1 counts this first failure.
                                var osdInfo = new OSDInfo();
                                osdInfo.yPos = TextHeight;
                                osdInfo.text = StrTitle;
                                // Title 1 is retried by TextInfoOSDTimer and title 2 by
                                // ScreenIDOSDTimer. Title 3 falls to the default and goes to
                                // CameraTitleOSDTimer; each tick handler redraws with the matching
                                // title number.
                                switch (TitleNo)
                                {
                                    case 1:
                                        nTextInfoRetryCount = 1;
                                        TextInfoOSDTimer.Tag = osdInfo;
                                        TextInfoOSDTimer.Start();
                                        break;
                                    case 2:
                                        nScreenIDRetryCount = 1;
                                        ScreenIDOSDTimer.Tag = osdInfo;
                                        ScreenIDOSDTimer.Start();
                                        break;
                                    default:
                                        nCameraTitleRetryCount = 1;
                                        CameraTitleOSDTimer.Tag = osdInfo;
                                        CameraTitleOSDTimer.Start();
                                        break;
                                }
                                osdInfo = null;
                            }
                        }
                        else
                        {
                            // A successful draw resets that title's retry counter, so a later
                            // failure starts counting afresh.
                            switch (TitleNo)
                            {
                                case 1:
                                    nTextInfoRetryCount = 0;
                                    break;
                                case 2:
                                    nScreenIDRetryCount = 0;
                                    break;
                                default:
                                    nCameraTitleRetryCount = 0;
                                    break;
                            }
                        }
                    }
                }
                //カメラタイトルなど<<<

            }
        }

        /// <summary>
        /// Textinfo OSD retry timer tick. 再表示関係追加 20130304
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextInfoOSDTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so each retry fires once, and it is restarted only on
            // another -1003 while the count is at most 10. Starting from 1, the timer fires at
            // most ten times: the tenth failure raises the count to 11, which resets it to 0 and
            // leaves the timer stopped. Success or any other error also leaves it stopped.
            var myTimer = sender as DispatcherTimer;
            if (myTimer != null)
            {
                myTimer.Stop();

                // If the Tag does not hold an OSDInfo, nothing is drawn and the timer stays
                // stopped.
                if (myTimer.Tag is OSDInfo)
                {
                    var osdInfo = myTimer.Tag as OSDInfo;
                    int ret = TitleOperation(1, 1, osdInfo.text, 0, osdInfo.yPos, 0, "Arial", osdFontSize, 0x00FFFFFF, 0, 0);
                    if (ret != 0)
                    {
                        int statuscodeNumber = ((ret / 10000000) * 1000) + (ret % 1000);
                        if (statuscodeNumber == -1003)
                        {
                            nTextInfoRetryCount++;
                            if (nTextInfoRetryCount <= 10)
                            {
                                myTimer.Start();
                                return;
                            }
                            else
                            {
                                nTextInfoRetryCount = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ScreenID OSD retry timer tick. 再表示関係追加 20130304
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenIDOSDTimer_Tick(object sender, EventArgs e)
        {
            // This is the same one-shot retry as TextInfoOSDTimer_Tick, but it redraws title 2 and
            // counts in nScreenIDRetryCount.
            var myTimer = sender as DispatcherTimer;
            if (myTimer != null)
            {
                myTimer.Stop();

                if (myTimer.Tag is OSDInfo)
                {
                    var osdInfo = myTimer.Tag as OSDInfo;
                    int ret = TitleOperation(2, 1, osdInfo.text, 0, osdInfo.yPos, 0, "Arial", osdFontSize, 0x00FFFFFF, 0, 0);
                    if (ret != 0)
                    {
                        int statuscodeNumber = ((ret / 10000000) * 1000) + (ret % 1000);
                        if (statuscodeNumber == -1003)
                        {
                            nScreenIDRetryCount++;
                            if (nScreenIDRetryCount <= 10)
                            {
                                myTimer.Start();
                                return;
                            }
                            else
                            {
                                nScreenIDRetryCount = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CameraTitle OSD retry timer tick. 再表示関係追加 20130304
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraTitleOSDTimer_Tick(object sender, EventArgs e)
        {
            // This is the same one-shot retry as TextInfoOSDTimer_Tick, but it redraws title 3 and
            // counts in nCameraTitleRetryCount.
            var myTimer = sender as DispatcherTimer;
            if (myTimer != null)
            {
                myTimer.Stop();

                if (myTimer.Tag is OSDInfo)
                {
                    var osdInfo = myTimer.Tag as OSDInfo;
                    int ret = TitleOperation(3, 1, osdInfo.text, 0, osdInfo.yPos, 0, "Arial", osdFontSize, 0x00FFFFFF, 0, 0);
                    if (ret != 0)
                    {
                        int statuscodeNumber = ((ret / 10000000) * 1000) + (ret % 1000);
                        if (statuscodeNumber == -1003)
                        {
                            nCameraTitleRetryCount++;
                            if (nCameraTitleRetryCount <= 10)
                            {
                                myTimer.Start();
                                return;
                            }
                            else
                            {
                                nCameraTitleRetryCount = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MaskHidden hidden timer tick. 再表示関係追加 20130304
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaskHiddenTimer_Tick(object sender, EventArgs e)
        {
            // Every MaskVisible entry flagged true is hidden through BoxOperation with the HIDDEN
            // type, and its flag is cleared on success. On -1003 the timer is restarted and the
            // tick returns. The next tick begins again at the first key, skipping masks already
            // cleared. nMaskHiddenRetryCount is a single counter shared by all masks, and any
            // other failure leaves that mask flagged and moves on.
            var myTimer = sender as DispatcherTimer;
            if (myTimer != null)
            {
                myTimer.Stop();

                for (int m = 0; m < MaskVisible.Keys.Count; m++)
                {
                    // ElementAt walks the Keys from the start on each pass, and no enumerator is
                    // held across the flag write, so the loop keeps working while values are
                    // changed.
                    int MaskNo = MaskVisible.Keys.ElementAt(m);

                    if (MaskVisible[MaskNo])
                    {
                        int ret = BoxOperation(MaskNo, (int)BOXOPERATION_BOXTYPE.HIDDEN, 0, 0, 0, 0, 0, 0);
                        if (ret == 0)
                        {
                            MaskVisible[MaskNo] = false;
                        }
                        else
                        {
                            int statuscodeNumber = ((ret / 10000000) * 1000) + (ret % 1000);
                            if (statuscodeNumber == -1003)
                            {
                                nMaskHiddenRetryCount++;
                                if (nMaskHiddenRetryCount <= 10)
                                {
                                    myTimer.Tag = MaskNo;
                                    myTimer.Start();
                                    return;
                                }
                                else
                                {
                                    nMaskHiddenRetryCount = 0;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion ### OSD関係 ####################################################################################################

        #region#### PSAPI Method ###################################################################################

        #region ### Getter and Setter #############################################
        /// <summary>
        /// PSAPIのgetter.setter
        /// </summary>
        public int DeviceType
        {
            // The value is always stored in _DeviceType. It is passed to the hosted UserPsapi only
            // when the device is not ASR500 and windowsFormsHost1 has a child, and the cast throws
            // if that child is not a UserPsapi.
            set
            {
                //配信先機器種別(0:iB3シリーズ、1:iB5シリーズ,2:NVR-ASR500-AA,3:NVR-ASR800A/1600A-AA,4:GW-ASR500-AA,5:GW-ASR800A/1600A-AA,6:HDC-iP100AF/150AF)
                _DeviceType = value;

                //20130305 ASRと被らないようにする

                if (_DeviceType != DeviceType_ASR500 && !(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    psapi.DeviceType = value;
                }
            }
            // For ASR500 the stored value is returned. Otherwise the child's value is read back
            // and cached, so a value changed inside the control takes precedence. With no child
            // the getter returns -1, even if a value was set earlier.
            get
            {
                if (_DeviceType == DeviceType_ASR500)
                {
                    return _DeviceType;
                }
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    _DeviceType = psapi.DeviceType;
                    return _DeviceType;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// 配信側(monitorServerorASR.exe)の情報を格納する
        /// </summary>
        public string IPAddr
        {
            // The host name is only stored in _strHostName; this property passes nothing to either
            // control.
            set { _strHostName = value; }
            get { return _strHostName; }
        }

        /// <summary>
        /// HTTPポートの設定
        /// </summary>
        public int HttpPort
        {
            // The port goes to the UserPsapi in windowsFormsHost1 and to userEvAPI whenever
            // windowsFormsHost2 has a child. The UInt16 cast narrows the value: in C#'s default
            // unchecked context 65536 becomes 0 and 70000 becomes 4464.
            set
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    psapi.HttpPort = value;
                }
                if (!(windowsFormsHost2.Child == null)) //2014.12.02 bug.8555
                {
                    userEvAPI.Port = (UInt16)value;
                }
            }
            // Only windowsFormsHost1's control is read, so the value given to userEvAPI is never
            // reported back; the getter returns -1 with no child.
            get
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    return psapi.HttpPort;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// HTTPタイムアウト値の設定
        /// </summary>
        public int HttpTimeout
        {
            // The timeout follows the same two-target pattern as HttpPort but is passed on as an
            // int without narrowing. The getter reads only windowsFormsHost1's control and returns
            // -1 when there is none.
            set
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    psapi.HttpTimeout = value;
                }
                if (!(windowsFormsHost2.Child == null)) //2014.12.02 bug.8555
                {
                    userEvAPI.HttpTimeout = value;
                }
            }
            get
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    return psapi.HttpTimeout;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// APIのUID
        /// </summary>
        public int psapi_Uid
        {
            // The UID is read-only and comes from the hosted UserPsapi, with -1 when
            // windowsFormsHost1 has no child.
            get
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    return psapi.UID;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// UserName
        /// </summary>
        public string UserName
        {
            // The user name is set on both targets like HttpPort. The getter reads it back from
            // windowsFormsHost1's control only and returns null when there is no child.
            set
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    psapi.UserName = value;
                }
                if (!(windowsFormsHost2.Child == null)) //2014.12.02 bug.8555
                {
                    userEvAPI.UserName = value;
                }
            }
            get
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    return psapi.UserName;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// PassWord
        /// </summary>
        public string Password
        {
            // The password follows the same two-target pattern as UserName, and the getter returns
            // null when windowsFormsHost1 has no child.
            set
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    psapi.Password = value;
                }
                if (!(windowsFormsHost2.Child == null)) //2014.12.02 bug.8555
                {
                    userEvAPI.Password = value;
                }
            }
            get
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    return psapi.Password;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// OnErrorEnable
        /// </summary>
        public int OnErrorEnable
        {
            // The value is set on UserPsapi.OnErrorEnable and on userEvAPI.ErrorEnable. The getter
            // reports only the UserPsapi value, or -1 with no child.
            set
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    psapi.OnErrorEnable = value;
                }
                if (!(windowsFormsHost2.Child == null)) //2014.12.02 bug.8555
                {
                    userEvAPI.ErrorEnable = value;
                }
            }
            get
            {
                if (!(windowsFormsHost1.Child == null))
                {
                    var psapi = (UserPsapi)windowsFormsHost1.Child;
                    return psapi.OnErrorEnable;
                }
                else
                {
                    return -1;
                }
            }
        }
        #endregion


        #endregion
    }

}
