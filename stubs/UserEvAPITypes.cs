// Stand-in for the event args of the ASR500 recorder's viewer control ASM970.Lib.EvApi.UserEvAPI
// (the recorder's SDK cannot be had here). Only what the library uses.
using System;

namespace ASM970.Lib.EvApi
{
    public class MouseArgs : EventArgs
    {
        public int Button;
        public int Shift;
        public int Wheel;
        public int X;
        public int Y;

        public MouseArgs(int button, int shift, int wheel, int x, int y)
        {
            Button = button;
            Shift = shift;
            Wheel = wheel;
            X = x;
            Y = y;
        }
    }

    public class ErrorArgs : EventArgs
    {
        public int ErrorCode;
        public string Description;

        public ErrorArgs(int errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }
    }

    public class PSAPIPlayStatusArgs : EventArgs
    {
        public int Status;
        public uint CameraIndex;

        public PSAPIPlayStatusArgs(int status, uint cameraIndex)
        {
            Status = status;
            CameraIndex = cameraIndex;
        }
    }

    public class RecordStatus : EventArgs
    {
        public int RecType;
        public string RecTime;
        public int IsDst;
        public string NextRecTime;
        public int IsDstNext;
    }
}
