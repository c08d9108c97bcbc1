/*
 * Shows face thumbnails decoded from byte arrays in a WPF list, preselects the one with the
 * highest detection score, and lets the user mark one of them. The constructor wraps each image in
 * an ImageAndCheck item and publishes the collection as a window resource. It then enables and
 * shows only the buttons that match the mode. Mouse handlers clear every item's check before
 * marking the clicked row. Each action button finds the first checked item, closes the window, and
 * passes that item's original bytes with a fixed number to UCSetFaceImageCall subscribers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// ThumbnailListWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ThumbnailListWindow : Window
    {
        private const string CATEGORY_TYPE_FACEREGISTRATION = "faceRegistration";
        public event UCSetFaceImageCallDelegate UCSetFaceImageCall;
        /// <summary>
        /// Extra rows added to the preselected index before scrolling, so that a few following
        /// items are also in view.
        /// </summary>
        const int scrollIndexOffset = 3;
        private int _Searchmode;
        private ObservableCollection<ImageAndCheck> imageAndCheck = new ObservableCollection<ImageAndCheck>();
        /// <summary>
        /// Images and scores are paired by position, and mode selects which button group is shown.
        /// </summary>
        public ThumbnailListWindow(Collection<byte[]> imgs, Collection<float> detectScore, bool isFaceReg, int mode)
        {
            int index = -1;
            float DetectScoreMax = 0;
            // Only pairs present in both collections are used; with five images and three scores,
            // three items are built.
            for (int i = 0; i < imgs.Count && i < detectScore.Count; i++)
            {
                System.Windows.Media.Imaging.BitmapImage tempImage = new System.Windows.Media.Imaging.BitmapImage();
                System.IO.MemoryStream tempStream = new System.IO.MemoryStream(imgs[i]);
                tempImage.BeginInit();
                tempImage.StreamSource = tempStream;
                tempImage.EndInit();
                imageAndCheck.Add(new ImageAndCheck(entryImage: tempImage, entryChecked: false, org: imgs[i]));
                // The strict comparison keeps the earliest item on ties, and a score of zero or
                // below never becomes the preselected one, so index stays -1 when no score exceeds
                // zero.
                if (DetectScoreMax < detectScore[i])
                {
                    DetectScoreMax = detectScore[i];
                    index = i;
                }
            }
            if (index != -1)
            {
                imageAndCheck[index].IsChecked = true;
            }
           
            // The collection is stored under this key before InitializeComponent, so XAML loaded
            // there can resolve it.
            Resources[@"ImageAndCheck"] = imageAndCheck;
            this.InitializeComponent();
            _Searchmode = mode;
            setSearchVisibility(isFaceReg, mode);
            m_ListView.SelectedIndex = index;
            m_ListView.Focus();
            // With index 5 and ten items the list scrolls to item 8; with index 8 the result 11 is
            // capped to 9, the last item.
            int scroll_index = index + scrollIndexOffset;
            if (scroll_index > imageAndCheck.Count - 1) { scroll_index = imageAndCheck.Count - 1; }
            m_ListView.ScrollIntoView(m_ListView.Items[scroll_index]);
        }
        #region メソッド
        /// <summary>
        /// StackPanelのマウスボタン押下イベント
        /// <summary>
        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //チェックを一度全てクリアする。
            for (int i = 0; i < imageAndCheck.Count; i++)
            {
                if (imageAndCheck[i].IsChecked)
                    imageAndCheck[i].IsChecked = false;
            }

            //クリック行をチェックする。
            imageAndCheck[m_ListView.SelectedIndex].IsChecked = true;
        }

        /// <summary>
        /// RadioButtonのマウスボタン押下イベント
        /// <summary>
        private void CheckBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            for (int i = 0; i < imageAndCheck.Count; i++)
            {
                if (imageAndCheck[i].IsChecked)
                    imageAndCheck[i].IsChecked = false;
            }
            // Each RadioButton's DataContext is its ImageAndCheck item, so looking it up in the
            // list's items selects the clicked row. Checks are cleared here in the Preview phase,
            // before the button itself handles the release.
            m_ListView.SelectedIndex = m_ListView.Items.IndexOf(((RadioButton)sender).DataContext);
        }
        private void ListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

		private void RegistButton_Click(object sender, RoutedEventArgs e)
		{
            // The search stops at the first checked item, and that item's original bytes are
            // passed on.
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            // The window is closed before subscribers are notified. The numbers passed by these
            // handlers match the modes tested in setSearchVisibility: 1 and 4 for registration, 2
            // and 3 for the face filters, and 5, 6 and 7 for the KnowWho buttons.
            Close();
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 1);
		}

        private void RegistAddButton_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            Close();
            // Same lookup as RegistButton_Click, but it reports 4, the other registration mode.
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 4);
        }

        private void FaceFilter1Button_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            Close();
            // Reports 2, one of the two face filter modes.
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 2);
        }

        private void FaceFilter2Button_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            Close();
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 3);
        }

        private void KnowWhoQuickButton_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            Close();
            // Reports 7, one of the three KnowWho modes.
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 7);
        }

        private void KnowWhoFilter1Button_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            Close();
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 5);
        }

        private void KnowWhoFilter2Button_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            for (index = 0; index < imageAndCheck.Count; index++)
            {
                if (imageAndCheck[index].IsChecked)
                    break;
            }
            Close();
            UCSetFaceImageCall(imageAndCheck[index].OrgByte, 6);
        }

		/// <summary>
		/// Each button group is enabled only for its own mode numbers; mode values outside 1 to 7
		/// disable and collapse every group.
		/// </summary>
		private void setSearchVisibility(bool isFaceReg, int mode) 
        {
            bool enableFaceRegistration = (mode == 1 || mode == 4);
            bool enableFaceFilter = (mode == 2 || mode == 3);
            bool enableKnowWhoSearch = (mode == 5 || mode == 6 || mode == 7);

            RegistButton.IsEnabled = enableFaceRegistration;
            RegistAddButton.IsEnabled = enableFaceRegistration;
            // For registration modes, isFaceReg chooses between visible and Hidden. Hidden keeps
            // the buttons' layout space, whereas Collapsed in the other branch removes it.
            if (enableFaceRegistration)
            {
                if (isFaceReg)
                {
                    RegistButton.Visibility = Visibility.Visible;
                    RegistAddButton.Visibility = Visibility.Visible;
                }
                else
                {
                    RegistButton.Visibility = Visibility.Hidden;
                    RegistAddButton.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                RegistButton.Visibility = Visibility.Collapsed;
                RegistAddButton.Visibility = Visibility.Collapsed;
            }

            KnowWhoFilter1Button.IsEnabled = enableKnowWhoSearch;
            KnowWhoFilter2Button.IsEnabled = enableKnowWhoSearch;
            KnowWhoQuickButton.IsEnabled = enableKnowWhoSearch;
            if (enableKnowWhoSearch)
            {
                KnowWhoFilter1Button.Visibility = Visibility.Visible;
                KnowWhoFilter2Button.Visibility = Visibility.Visible;
                KnowWhoQuickButton.Visibility = Visibility.Visible;
            }
            else
            {
                KnowWhoFilter1Button.Visibility = Visibility.Collapsed;
                KnowWhoFilter2Button.Visibility = Visibility.Collapsed;
                KnowWhoQuickButton.Visibility = Visibility.Collapsed;
            }

            FaceFilter1Button.IsEnabled = enableFaceFilter;
            FaceFilter2Button.IsEnabled = enableFaceFilter;
            if (enableFaceFilter)
            {
                FaceFilter1Button.Visibility = Visibility.Visible;
                FaceFilter2Button.Visibility = Visibility.Visible;
            }
            else
            {
                FaceFilter1Button.Visibility = Visibility.Collapsed;
                FaceFilter2Button.Visibility = Visibility.Collapsed;
            }
		}
    }

    /// <summary>
    /// List row model that holds the decoded thumbnail, the original bytes it came from, and a
    /// check flag that notifies bindings when it changes.
    /// </summary>
    public class ImageAndCheck : INotifyPropertyChanged
    {
        public ImageAndCheck(BitmapImage entryImage, bool entryChecked, byte[] org)
        {
            image = entryImage;
            m_checked = entryChecked;
            m_bytOrg = org;
        }

        #region プロパティ

        /// <summary>
        /// 顔画像
        /// </summary>
        private BitmapImage image;
        /// <summary>
        /// The setter does not raise PropertyChanged, so a replaced image is only shown if the
        /// binding reads the property again.
        /// </summary>
        public BitmapImage Images
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// チェックボックス
        /// </summary>
        private bool m_checked;
        /// <summary>
        /// The event is raised only when the value actually changes, so clearing an already
        /// unchecked item notifies nothing.
        /// </summary>
        public bool IsChecked
        {
            get { return m_checked; }
            set
            {
                if (m_checked != value)
                {
                    m_checked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// オリジナルバイト
        /// </summary>
        private byte[] m_bytOrg;
        /// <summary>
        /// Returns the same array reference that was passed to the constructor, and that array is
        /// what the action buttons hand to UCSetFaceImageCall.
        /// </summary>
        public byte[] OrgByte
        {
            get { return m_bytOrg; }
        }
        #endregion

        #region INotifyPropertyChanged メンバ

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        /// <summary>
        /// 子側でイベント送出
        /// </summary>
        /// <param name="info">プロパティ名</param>
        protected void OnPropertyChanged(string info)
        {
            // The event is null while no handler is attached, so the check prevents a
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
