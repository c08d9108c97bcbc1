/*
 * A small WPF dialog shown while face tracking runs. Whether it is closed by the cancel button, by
 * Return or Escape released on that button, or by the window frame, it ends in Window_Closing,
 * which calls the FaceTrackCancel delegate so the caller can send its stop request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// FaceDetectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceDetectWindow : Window
    {
        /// <summary>
        /// Checked by Cancel before notifying; it starts true, so a close notifies the caller
        /// unless it is cleared first.
        /// </summary>
        private bool _additionalProcessFlag = true;

        /// <summary>
        /// 顔追跡キャンセル通知先
        /// </summary>
        public FaceTrackCancelDelegate FaceTrackCancel = null;

        /// <summary>
        /// コンストラクタ（キーボード制御のためキャンセルボタンにフォーカス）
        /// </summary>
        public FaceDetectWindow()
        {
            InitializeComponent();

            // Focus has to be on the button because Return and Escape are handled in the button's
            // KeyUp, not the window's.
            CancelButton.Focus();
        }

        /// <summary>
        /// タスクデータ停止を要求する
        /// </summary>
        private void Cancel()
        {
            if (_additionalProcessFlag)
            {
                // タスク停止データ送信
                FaceTrackCancel();
            }
        }

        /// <summary>
        /// クリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window; the cancel notification is sent from Window_Closing, so all
            // the ways of closing notify through that one path.
            Close();
        }

        /// <summary>
        /// ウィンドウクローズ時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Return（エンター）またはEscapeで閉じる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Handled on key release, so the window closes when Return or Escape comes back
                // up.
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Escape:
                    this.Close();
                    break;
            }
        }
    }
}
