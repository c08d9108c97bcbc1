using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ASM970.monitor.InformationBar
{
    /// <summary>
    /// Title (information) bar of the image window: play icon, time/date and the marks.
    /// </summary>
    public partial class UserViewTitle : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserViewTitle()
        {
            InitializeComponent();
        }

        /// <summary>Error mark</summary>
        public Visibility ErrorMark_Visible
        {
            get { return ErrorMark.Visibility; }
            set { ErrorMark.Visibility = value; }
        }

        /// <summary>Audio receive mark</summary>
        public Visibility AudioRcvMark_Visible
        {
            get { return AudioRcvMark.Visibility; }
            set { AudioRcvMark.Visibility = value; }
        }

        /// <summary>Audio send mark</summary>
        public Visibility AudioSndMark_Visible
        {
            get { return AudioSndMark.Visibility; }
            set { AudioSndMark.Visibility = value; }
        }

        /// <summary>Audio receive error mark</summary>
        public Visibility AudioRcvErrorMark_Visible
        {
            get { return AudioRcvErrorMark.Visibility; }
            set { AudioRcvErrorMark.Visibility = value; }
        }

        /// <summary>Audio send error mark</summary>
        public Visibility AudioSndErrorMark_Visible
        {
            get { return AudioSndErrorMark.Visibility; }
            set { AudioSndErrorMark.Visibility = value; }
        }

        /// <summary>Sync mark</summary>
        public Visibility Sync_Mark_Visible
        {
            get { return SyncMark.Visibility; }
            set { SyncMark.Visibility = value; }
        }

        /// <summary>Time/date text</summary>
        public Visibility strTimeDate_Visible
        {
            get { return TimeDate.Visibility; }
            set { TimeDate.Visibility = value; }
        }

        /// <summary>Shown time/date</summary>
        public string strTimeDate
        {
            get { return TimeDate.Text; }
            set { TimeDate.Text = value; }
        }

        /// <summary>Colour of the time/date text</summary>
        public Brush TimeDateForeColor
        {
            get { return TimeDate.Foreground; }
            set { TimeDate.Foreground = value; }
        }

        /// <summary>Background colour of the bar</summary>
        public Brush UCTitleColor
        {
            get { return TitleGrid.Background; }
            set { TitleGrid.Background = value; }
        }

        /// <summary>Play state of the icon (PlayIconState)</summary>
        public int PlayStatus { get; private set; }

        /// <summary>Frame step direction (1: next, 0: previous)</summary>
        public int PlayStep { get; private set; }

        /// <summary>
        /// Sets the play state and its icon.
        /// </summary>
        /// <param name="state">Play state (PlayIconState)</param>
        /// <param name="step">Frame step direction (1: next, 0: previous)</param>
        public void setPlayState(int state, int step)
        {
            PlayStatus = state;
            PlayStep = step;
            switch (state)
            {
                case (int)PlayIconState.START:
                    PlayIcon.Text = "\u25B6";
                    break;
                case (int)PlayIconState.STOP:
                    PlayIcon.Text = "\u25A0";
                    break;
                case (int)PlayIconState.PAUSE:
                    PlayIcon.Text = "\u275A\u275A";
                    break;
                default:
                    PlayIcon.Text = string.Empty;
                    break;
            }
        }
    }
}
