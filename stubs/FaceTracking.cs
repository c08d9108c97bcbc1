// Stand-in for the face-tracking engine (Lib_FaceTracking.DetectResult_ex, MCTTrackMode) and its wrappers
// CMultiCameraTrackingAsm, CMCTImageContainerAsm and DetectResultAsm (the engine cannot be had here).
// It finds no real faces: any picture it is handed is reported as one face covering the whole picture,
// with the same tracking ID every frame, so that detection, tracking and the thumbnail list run.
using System;
using System.Drawing;
using Lib_FaceTracking;

namespace Lib_FaceTracking
{
    public enum MCTTrackMode
    {
        MCT_TRACKING_ALL_FACE
    }

    public class DetectResult_ex : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

namespace ASM970.Lib.Common
{
    public class CMultiCameraTrackingAsm : IDisposable
    {
        private const int FaceTrackingId = 1;

        public bool Init()
        {
            return true;
        }

        // Fills the container with a copy of the picture and the first result with the whole-picture face.
        public bool ExecDetectWrap(Bitmap img, int mode, ref CMCTImageContainerAsm container, ref DetectResultAsm[] results, ref int count)
        {
            count = 0;
            if (img == null)
            {
                return false;
            }
            container.SetData(new Bitmap(img));
            DetectResultAsm face = results[0];
            face.trackingID = FaceTrackingId;
            face.dispRect = new[] { 0, 0, img.Width, img.Height };
            face.dispThumb.SetData(new Bitmap(img));
            face.score = 1.0f;
            count = 1;
            return true;
        }

        // The engine holds nothing of its own.
        public void Dispose()
        {
        }
    }

    public class CMCTImageContainerAsm : IDisposable
    {
        private Bitmap image;

        public int GetWidth()
        {
            return image == null ? 0 : image.Width;
        }

        public int GetHeight()
        {
            return image == null ? 0 : image.Height;
        }

        public Image GetData()
        {
            return image;
        }

        internal void SetData(Bitmap bitmap)
        {
            Dispose();
            image = bitmap;
        }

        public void Dispose()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
        }
    }

    public class DetectResultAsm : DetectResult_ex
    {
        public int trackingID;
        public int[] dispRect = new int[4];
        public CMCTImageContainerAsm dispThumb = new CMCTImageContainerAsm();
        internal float score;

        public static float GetDetectScore(DetectResultAsm result)
        {
            return result.score;
        }

        public override void Dispose()
        {
            dispThumb.Dispose();
        }
    }
}
