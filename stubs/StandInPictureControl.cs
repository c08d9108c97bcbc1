// Shared by the stand-ins of the two viewer controls (UserPsapi, UserEvAPI): their picture, which is the control's
// own surface (a dark background with a line of text), its frame time, and the codes of their mouse events.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

namespace ASM970.Lib.ipropsapi
{
    public abstract class StandInPictureControl : UserControl
    {
        private const string FrameTimeFormat = "yyyy/MM/dd HH:mm:ss:fff";

        protected bool imageCleared = true;
        protected bool live;
        private string frameTime = string.Empty;

        protected StandInPictureControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        // Live shows the current moment (liveNow); playback shows the time it was sent to.
        protected string ShownFrameTime(DateTime liveNow)
        {
            return live ? liveNow.ToString(FrameTimeFormat, CultureInfo.InvariantCulture) : frameTime;
        }

        // The played time to the second, as a record status carries it.
        protected string PlayedTime
        {
            get { return frameTime.Substring(0, "yyyy/MM/dd HH:mm:ss".Length); }
        }

        // Times come as "yyyy/MM/dd HH:mm:ss", or with 'U' in place of the space.
        protected bool SetFrameTime(string time)
        {
            DateTime t;
            if (time == null || !DateTime.TryParse(time.Replace('U', ' '), CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
            {
                return false;
            }
            live = false;
            frameTime = t.ToString(FrameTimeFormat, CultureInfo.InvariantCulture);
            RepaintPicture();
            return true;
        }

        // While live, the next frame brings the picture back.
        public void ClearImage()
        {
            imageCleared = !live;
            RepaintPicture();
        }

        // The line shown on the picture while it is not cleared.
        protected abstract string PictureText { get; }

        // The picture drawn into a new bitmap; null for an empty size.
        protected Bitmap DrawBitmap(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                return null;
            }
            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                DrawPicture(g);
            }
            return bitmap;
        }

        // Writes the picture to a file; false for an empty size, an empty or an unwritable path.
        protected bool SavePicture(int width, int height, string path, ImageFormat format)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            using (Bitmap bitmap = DrawBitmap(width, height))
            {
                if (bitmap == null)
                {
                    return false;
                }
                try
                {
                    bitmap.Save(path, format);
                }
                // An unwritable path: ExternalException on .NET, a plain Exception from Mono's GDI+.
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        private void DrawPicture(Graphics g)
        {
            g.Clear(Color.FromArgb(24, 24, 24));
            if (!imageCleared)
            {
                g.DrawString(PictureText, Font, Brushes.White, 4, 4);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawPicture(e.Graphics);
            base.OnPaint(e);
        }

        // The play calls may come from any thread.
        protected void RepaintPicture()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(Invalidate));
            }
        }
    }

    // Button and shift codes of the viewer controls' mouse events: 1 left, 2 right, 4 middle; 1 Shift, 2 Ctrl, 4 Alt.
    internal static class MouseCodes
    {
        internal static short Button(MouseButtons button)
        {
            switch (button)
            {
                case MouseButtons.Left:
                    return 1;
                case MouseButtons.Right:
                    return 2;
                case MouseButtons.Middle:
                    return 4;
                default:
                    return 0;
            }
        }

        internal static short Shift()
        {
            Keys keys = Control.ModifierKeys;
            return (short)(((keys & Keys.Shift) != 0 ? 1 : 0) | ((keys & Keys.Control) != 0 ? 2 : 0) | ((keys & Keys.Alt) != 0 ? 4 : 0));
        }
    }
}
