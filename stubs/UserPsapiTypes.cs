// Stand-in for the event args and constants of the camera maker's decoder/viewer control
// ASM970.Lib.ipropsapi.UserPsapi (its SDK cannot be had here). Only what the library uses.
// Values the callers do not give (their comments give the PlayStatus and MulticastAutoType ones) are chosen here.
using System;

namespace ASM970.Lib.ipropsapi
{
    public class OnMouseArgs : EventArgs
    {
        public short button;
        public short shift;
        public int x;
        public int y;

        public OnMouseArgs(short button, short shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }

    public class OnMouseWArgs : EventArgs
    {
        public short button;
        public short shift;
        public short wheel;
        public int x;
        public int y;

        public OnMouseWArgs(short button, short shift, short wheel, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.wheel = wheel;
            this.x = x;
            this.y = y;
        }
    }

    public class OnStatusArgs : EventArgs
    {
        public int channel;
        public int status;
    }

    public class OnRecordStatusArg : EventArgs
    {
        public int recType;
        public string timeDate;
        public int isDst;
        public string nextRecTime;
        public int isDstNext;

        public OnRecordStatusArg(int recType, string timeDate, int isDst, string nextRecTime, int isDstNext)
        {
            this.recType = recType;
            this.timeDate = timeDate;
            this.isDst = isDst;
            this.nextRecTime = nextRecTime;
            this.isDstNext = isDstNext;
        }
    }

    public class OnErrorArgs : EventArgs
    {
        public int errorCode;
        public string description;

        public OnErrorArgs(int errorCode, string description)
        {
            this.errorCode = errorCode;
            this.description = description;
        }
    }

    public class NONEArgs : EventArgs
    {
    }

    public enum API_ERROR
    {
        API_ERROR_Not_Open = -1,
        API_ERROR_ParameterInvalid = -2
    }

    public enum BOXOPERATION_BOXTYPE
    {
        HIDDEN = 0,
        ASM_REC = 1
    }

    public enum MAXSEL_FC
    {
        Double = 2
    }

    // GetImageResolution is the still picture's width; the standard size is VGA.
    public enum MaxSize
    {
        Standard = 640
    }

    public enum MulticastAutoType
    {
        NONE = 0,
        ENABLE_WITH_POLLING = 2,
        ENABLE_WITH_IPROS = 3
    }

    public enum PlayStatus
    {
        PLAY_STATUS_FORWARD = 1,
        PLAY_STATUS_REWIND = 2,
        PLAY_STATUS_FORWARD_BULK = 4,
        PLAY_STATUS_REWIND_BULK = 5
    }
}
