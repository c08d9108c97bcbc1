/*
 * Right-click menu for the image window. The host hides or shows entries through the
 * set…Visibility methods before showing it, then waits for one of two events: popupActionHandler
 * after an item is clicked, when getActionType gives that item's number, or popupCloseHandler when
 * the window loses activation.
 */
using System;
using System.Windows;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// PopupWindow.xaml の相互作用ロジック（右クリックメニュー）
    /// </summary>
    public partial class PopupWindow : Window
    {
        /// <summary>選択されたメニュー（-1: 未選択）</summary>
        private int actionType = -1;

        /// <summary>メニューが選択された</summary>
        public event EventHandler popupActionHandler;

        /// <summary>選択なしで閉じられる</summary>
        public event EventHandler popupCloseHandler;

        public PopupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 選択されたメニューを返す（-1: 未選択）
        /// </summary>
        public int getActionType()
        {
            // Stays -1 until an item is clicked, then keeps the last clicked number, since nothing
            // resets it.
            return actionType;
        }

        public void setFaceVisibility(bool visible)
        {
            // Collapsed rather than Hidden, so a hidden entry leaves no gap in the menu; the other
            // set…Visibility methods work the same way.
            FaceItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void setIntelliViewVisibility(bool visible)
        {
            IntelliViewItems.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void setFaceFilterVisibility(bool visible)
        {
            FaceFilterItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void setKnowWhoFilterVisibility(bool visible)
        {
            KnowWhoFilterItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void setFisheyeVisibility(bool visible)
        {
            FisheyeItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // The item's Tag must be text holding an integer, such as "3" giving 3. The field is
            // set before the event is raised, so handlers can read it through getActionType.
            actionType = int.Parse((string)((FrameworkElement)sender).Tag);
            popupActionHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// メニューの外をクリックした（選択なし）
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Deactivated -= Window_Deactivated;   // 閉じる途中で再び呼ばれないように
            popupCloseHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
