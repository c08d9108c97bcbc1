/*
 * Drives FisheyeControlWF the way the monitor does: setPSAPI first, then Show. It then checks the
 * form's events, its UserPsapi child named userPSAPI, its crop positions and its marker labels. No
 * Application.Run loop runs, so Pump calls DoEvents until a condition holds or time runs out.
 * Drags move the real X pointer through xdotool. Parallel runs are off because the tests share one
 * pointer and one machine registry key.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ASM970.Lib.ipropsapi;
using ASM970.monitor.ImageWindow;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASM970.monitor.ImageWindow.Tests
{
    /// <summary>
    /// FisheyeControlWF as the monitor uses it: setPSAPI, then Show, under Mono and Xvfb.
    /// </summary>
    public class FisheyeControlWFTests
    {
        private static FisheyeControlWF.PSAPISettings Settings(string host)
        {
            return new FisheyeControlWF.PSAPISettings { IPAddr = host, HttpPort = 80, DispCH = 1, DeviceType = 2, StreamNumber = 1, JPEGResolution = 640 };
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        private static bool Pump(Func<bool> until, int ms = 2000)
        {
            // The do-while runs DoEvents at least once even if the condition already holds, and
            // until() is asked again after the loop. With () => false, Pump is a plain wait of
            // about ms milliseconds.
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (!until() && watch.ElapsedMilliseconds < ms);
            return until();
        }

        [Fact]
        public void OpeningACameraPlaysLiveAndClosingIsReported()
        {
            FisheyeControlWF form = new FisheyeControlWF();
            Assert.Equal(0, form.setPSAPI(Settings("localhost")));
            bool error = false, closed = false;
            form.ErrorOccurred += (s, e) => error = true;
            form.ClosingFisheControl += (s, e) => closed = true;

            form.Show();
            // The Controls indexer gives null when no child has that Name, so a renamed control
            // fails at camera.UID rather than at the cast.
            UserPsapi camera = (UserPsapi)form.Controls["userPSAPI"];
            // The result is ignored: the half second only gives a queued error time to arrive
            // before its absence is asserted.
            Pump(() => error, 500);
            Assert.False(error);
            Assert.True(camera.UID >= 0);
            Assert.NotEqual(string.Empty, camera.GetFrameTime);

            form.Close();
            // closed is read without pumping, so ClosingFisheControl must be raised inside Close
            // itself. UserPsapi.Close is what sets UID back to -1.
            Assert.True(closed);
            Assert.Equal(-1, camera.UID);
        }

        [Fact]
        public void TimedImageUpdatesRunOnTheFormsThread()
        {
            const string key = @"SOFTWARE\Lorvolin\ASM970\Monitor\FisheyeControl";
            // The interval is written before the form is built. The finally deletes the whole
            // subtree even when an assertion throws.
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
            {
                regKey.SetValue("DisplayInterval", 1000, RegistryValueKind.DWord);
            }
            try
            {
                FisheyeControlWF form = new FisheyeControlWF();
                form.setPSAPI(Settings("localhost"));
                form.Show();
                UserPsapi camera = (UserPsapi)form.Controls["userPSAPI"];
                int ui = Thread.CurrentThread.ManagedThreadId, updates = 0, offThread = 0;
                // Every refresh counts toward updates; any refresh raised on a thread other than
                // this test's, which runs the form, also adds to offThread.
                camera.OnImageRefresh += (s, e) => { updates++; offThread += Thread.CurrentThread.ManagedThreadId == ui ? 0 : 1; };

                Assert.True(Pump(() => updates >= 2, 3500));
                form.Close();
                // 1200 ms is longer than one 1000 ms interval, so a timer still running after
                // Close gets one more tick before offThread is checked.
                Pump(() => false, 1200);
                Assert.Equal(0, offThread);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }

        [Fact]
        public void AHostThatCannotBeOpenedIsAnError()
        {
            Assert.Equal(-99, new FisheyeControlWF().setPSAPI(Settings("no-such-host.invalid")));

            FisheyeControlWF form = new FisheyeControlWF();
            Assert.Equal(0, form.setPSAPI(Settings("0.0.0.0")));
            bool error = false;
            form.ErrorOccurred += (s, e) => error = true;
            form.Show();
            Assert.True(Pump(() => error));
            form.Close();
        }

        [Fact]
        public void CropPositionsComeBackInImageCoordinates()
        {
            using (FisheyeControlWF form = new FisheyeControlWF())
            {
                // The marker sits on the view's pixels (640x480 or more): a position comes back within one view pixel.
                int x, y;
                Assert.Equal(0, form.SetCropPos(2, 100, 380, 640, 480));
                Assert.Equal(0, form.GetCropPos(2, out x, out y, 640, 480));
                Assert.InRange(x, 99, 101);
                Assert.InRange(y, 379, 381);

                // If the view is 640 pixels wide, one view pixel spans 1920 / 640 = 3 image
                // pixels. That is why 1500 may come back anywhere from 1497 to 1503.
                Assert.Equal(0, form.SetCropPos(4, 1500, 200, 1920, 1080));
                Assert.Equal(0, form.GetCropPos(4, out x, out y, 1920, 1080));
                Assert.InRange(x, 1497, 1503);
                Assert.InRange(y, 197, 203);

                // Ids outside 1 to 4 must give -1 here. That differs from the -2 that UserPsapi's
                // own SetFCropPos and GetFCropPos return for such an id.
                Assert.Equal(-1, form.SetCropPos(5, 1, 1, 640, 480));
                Assert.Equal(-1, form.GetCropPos(0, out x, out y, 640, 480));
            }
        }

        [Fact]
        public void ControlModeChoosesTheMarkers()
        {
            using (FisheyeControlWF form = new FisheyeControlWF())
            {
                form.setPSAPI(Settings("localhost"));
                // Show must come first: a child's Visible reads false while its form is hidden, so
                // every marker would count as hidden.
                form.Show();
                Func<string> shown = () =>
                {
                    string s = "";
                    for (int id = 1; id <= 4; id++)
                    {
                        s += form.Controls["label" + id].Visible ? id.ToString() : "";
                    }
                    return s;
                };

                form.FisheyeControlMode = 2;
                Assert.Equal("1234", shown());
                form.FisheyeControlMode = 1;
                Assert.Equal("1", shown());
                form.FisheyeControlMode = 2;
                // Setting 2 and then 3 ends at 1, not 2, so mode 3 is not kept and only marker 1
                // is shown.
                form.FisheyeControlMode = 3;
                Assert.Equal(1, form.FisheyeControlMode);
                Assert.Equal("1", shown());
            }
        }

        [Fact]
        public void DraggingAMarkerMovesItOnlyInsideTheFisheyeCircle()
        {
            using (FisheyeControlWF form = new FisheyeControlWF())
            {
                form.setPSAPI(Settings("localhost"));
                form.Show();
                // The wait lets the form lay out before marker positions are turned into screen
                // points.
                Pump(() => false, 300);
                Control marker = form.Controls["label1"];
                int changes = 0;
                form.CropPosChange += (s, e) => changes++;

                Point start = marker.Location;
                Drag(marker, 20, 30);
                Assert.Equal(new Point(start.X + 20, start.Y + 30), marker.Location);
                // The whole drag must raise CropPosChange once, not once per mouse step.
                Assert.Equal(1, changes);

                Point inside = marker.Location;
                Point corner = form.PointToScreen(new Point(4, 4));
                Point centre = marker.PointToScreen(new Point(marker.Width / 2, marker.Height / 2));
                // The offset runs from the marker's centre, where the drag starts, to client point
                // (4, 4), which the test takes to be outside the circle. The marker must stay
                // where the first drag left it.
                Drag(marker, corner.X - centre.X, corner.Y - centre.Y);
                Assert.Equal(inside, marker.Location);
            }
        }

        /// <summary>Drags the control by its centre with the X pointer (xdotool), letting the form handle each step.</summary>
        private static void Drag(Control control, int dx, int dy)
        {
            // Each step (press at the centre, move by dx, dy, release) is its own xdotool run.
            // Each run is awaited, then pumped for 300 ms so the form handles that step before the
            // next. Process.Start throws if xdotool cannot be found.
            Point p = control.PointToScreen(new Point(control.Width / 2, control.Height / 2));
            foreach (string step in new[] { "mousemove " + p.X + " " + p.Y + " mousedown 1", "mousemove " + (p.X + dx) + " " + (p.Y + dy), "mouseup 1" })
            {
                Process.Start(new ProcessStartInfo("xdotool", step) { UseShellExecute = false }).WaitForExit();
                Pump(() => false, 300);
            }
        }

        [Fact]
        public void TransparentMarkerRegionHoldsOnlyItsText()
        {
            using (FisheyeControlWF form = new FisheyeControlWF())
            {
                Control marker = form.Controls["label3"];
                // The region is read without Show; a null Region would throw at IsVisible. Both
                // corners must be outside it, while some point on the middle row must be inside.
                Region region = marker.Region;
                int w = marker.ClientSize.Width, h = marker.ClientSize.Height;

                Assert.False(region.IsVisible(0, 0));
                Assert.False(region.IsVisible(w - 1, h - 1));
                bool text = false;
                for (int x = 0; x < w; x++)
                {
                    text |= region.IsVisible(x, h / 2);
                }
                Assert.True(text);
            }
        }
    }
}
