/*
 * A WinForms label whose window region is cut down to the pixels its text covers. With a
 * transparent background, only the glyphs paint over the control beneath and take mouse input.
 * UpdateRegion draws the text into an off-screen 32-bit ARGB bitmap and reads each pixel's alpha
 * byte. It then removes every fully transparent pixel from a region that starts as the whole
 * client rectangle. The text, size and padding overrides rerun this at runtime while BackColor is
 * Transparent, because each of them moves where the glyphs fall.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// ラベル
    /// </summary>
    /// <remarks>
    /// 参考ソース：「Graphics.FromHwnd だと、BackColor に Transpanrent が適用されない。」
    /// http://support.microsoft.com/kb/317628/ja
    /// </remarks>
    class BackgroundExcludedRegionLabel : Label
    {
        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Region != null)
            {
                this.Region = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// リージョンの更新
        /// </summary>
        public void UpdateRegion()
        {
            Region region = new Region(this.ClientRectangle);

            // ビットマップ作成
            int width = this.ClientSize.Width;
            int height = this.ClientSize.Height;
            // A new Format32bppArgb bitmap starts with every pixel at alpha 0, so afterwards only
            // the pixels DrawString touched have non-zero alpha.
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            using (Graphics bmpGraphics = Graphics.FromImage(bmp))
            {
                using (SolidBrush drawBrush = new SolidBrush(this.ForeColor))
                {
                    // Text area is the client rectangle shrunk by Padding; with no padding on a
                    // 36x36 label it is the full 36x36 square, and the text is centred both ways
                    // inside it.
                    Rectangle drawRect = new Rectangle(this.Padding.Left, this.Padding.Top, this.ClientRectangle.Width - this.Padding.Left - this.Padding.Right, this.ClientRectangle.Height - this.Padding.Top - this.Padding.Bottom);
                    using (StringFormat drawFormat = new StringFormat())
                    {
                        drawFormat.Alignment = StringAlignment.Center;
                        drawFormat.LineAlignment = StringAlignment.Center;
                        bmpGraphics.DrawString(this.Text, this.Font, drawBrush, drawRect, drawFormat);
                    }
                }
            }

            BitmapData bmpData = bmp.LockBits(this.ClientRectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int stride = bmpData.Stride;

            // Rows can be padded, so the copy length and the row offsets use stride instead of
            // width*4.
            int imageSize = stride * height;
            byte[] bmpBytes = new byte[imageSize];
            Marshal.Copy(bmpData.Scan0, bmpBytes, 0, imageSize);

            bmp.UnlockBits(bmpData);
            bmp.Dispose();

            int index = 0;
            for (int y = 0; y < height; y++)
            {
                index = stride * y;
                for (int x = 0; x < width; x++)
                {
                    // Pixels are stored as B,G,R,A bytes, so +3 is alpha; for x=5 on row 2 the
                    // alpha byte is at stride*2+23.
                    if (bmpBytes[index + (x * 4) + 3] == 0)
                    {
                        // Each transparent pixel is excluded as a 1x1 rectangle, so the finished
                        // region is the text's shape.
                        region.Exclude(new Rectangle(x, y, 1, 1));
                    }
                }
            }

            this.Region = region;
        }

        /// <summary>
        /// OnTextChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Skipped in the designer and for opaque backgrounds, which keep the full rectangle.
            if (this.DesignMode == false && this.BackColor == Color.Transparent)
            {
                this.UpdateRegion();
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// OnSizeChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.DesignMode == false && this.BackColor == Color.Transparent)
            {
                this.UpdateRegion();
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// OnPaddingChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaddingChanged(EventArgs e)
        {
            if (this.DesignMode == false && this.BackColor == Color.Transparent)
            {
                this.UpdateRegion();
            }
            base.OnPaddingChanged(e);
        }
    }
}
