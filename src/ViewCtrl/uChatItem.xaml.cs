/*
 * Shows one chat entry whose look is chosen by the integer ShowType: 1 uses the "Nuser" icon on a
 * filled bubble, 3 shows a loading row with a spinning "Nlogo" icon, and every other value uses
 * the "Nlogo" icon on a transparent bubble. Only a value of 2 also reveals the TbAiNote text. The
 * spinner is a DispatcherTimer that rotates LoadingRotate by 15 degrees every 50 ms. It starts
 * when ShowType becomes 3 or a type-3 item is loaded, and it stops on unload or when ShowType
 * moves to another value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    public partial class uChatItem : UserControl
    {
        /// <summary>
        /// The timer is null whenever no animation is running. Start and stop keep at most one
        /// timer alive per control.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _loadingTimer;

        public uChatItem()
        {
            InitializeComponent();
            // Unloading stops and clears the timer. Because the field is then null, the Loaded
            // check can start a new one when a type-3 item comes back into the tree.
            Unloaded += (s, e) => StopLoadingAnimation();
            Loaded += (s, e) =>
            {
                if (ShowType == 3 && _loadingTimer == null)
                    StartLoadingAnimation();
            };
        }

        public int ShowType
        {
            get { return (int)GetValue(ShowTypeProperty); }
            set { SetValue(ShowTypeProperty, value); }
        }
        public static readonly DependencyProperty ShowTypeProperty = DependencyProperty.Register(
             "ShowType",
             typeof(int),
             typeof(uChatItem),
             new PropertyMetadata(ShowTypePropertyChangedCallback)
         );
        /// <summary>
        /// The callback runs only on a change, so a control whose ShowType is never set keeps its
        /// markup appearance instead of the default branch.
        /// </summary>
        private static void ShowTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uChatItem;
            if (myUserControl != null)
            {
                var showType = (int)e.NewValue;
                if (showType == 1)
                {
                    myUserControl.GdIcon.Background = Module.GlobalGdiResources.GetBrush("Nuser");
                    myUserControl.BdChat.Background = Common.ColorHelper.GetBrush("#4B87FF");
                    myUserControl.TbChat.Foreground = Brushes.White;
                    myUserControl.SpNormal.Visibility = Visibility.Visible;
                    myUserControl.SpLoading.Visibility = Visibility.Hidden;
                    myUserControl.StopLoadingAnimation();
                }
                else if (showType == 3)
                {
                    myUserControl.GdLoadingIcon.Background = Module.GlobalGdiResources.GetBrush("Nlogo");
                    myUserControl.SpNormal.Visibility = Visibility.Hidden;
                    myUserControl.SpLoading.Visibility = Visibility.Visible;
                    myUserControl.StartLoadingAnimation();
                }
                else
                {
                    myUserControl.GdIcon.Background = Module.GlobalGdiResources.GetBrush("Nlogo");
                    myUserControl.BdChat.Background = Brushes.Transparent;
                    myUserControl.TbChat.Foreground = Brushes.White;
                    myUserControl.SpNormal.Visibility = Visibility.Visible;
                    myUserControl.SpLoading.Visibility = Visibility.Hidden;
                    myUserControl.StopLoadingAnimation();
                    // Type 2 uses the same visuals as the default branch and additionally shows a
                    // note whose text is attached by resource key.
                    if (showType == 2)
                    {
                        myUserControl.TbAiNote.Visibility = Visibility.Visible;
                        Utils.ResourceUtils.SetDynamicResourceKey(myUserControl.TbAiNote, TextBlock.TextProperty, "CustomerAlert");
                    }
                }
            }
        }

        public string ChatContent
        {
            get { return (string)GetValue(ChatContentProperty); }
            set { SetValue(ChatContentProperty, value); }
        }
        /// <summary>
        /// There is no callback, so this property is only storage and the message text appears only
        /// where something binds to it.
        /// </summary>
        public static readonly DependencyProperty ChatContentProperty = DependencyProperty.Register(
             "ChatContent",
             typeof(string),
             typeof(uChatItem),
             new PropertyMetadata(null)
         );

        private void StartLoadingAnimation()
        {
            // Any running timer is stopped first so repeated calls never stack timers or double
            // the speed.
            StopLoadingAnimation();
            _loadingTimer = new System.Windows.Threading.DispatcherTimer();
            _loadingTimer.Interval = TimeSpan.FromMilliseconds(50);
            _loadingTimer.Tick += (s, e) =>
            {
                // The modulo keeps the angle between 0 and 345. Twenty-four ticks of 50 ms make
                // one full turn every 1.2 seconds.
                LoadingRotate.Angle = (LoadingRotate.Angle + 15) % 360;
            };
            _loadingTimer.Start();
        }

        private void StopLoadingAnimation()
        {
            if (_loadingTimer != null)
            {
                _loadingTimer.Stop();
                // Clearing the field after stopping is what lets the Loaded handler restart the
                // animation later.
                _loadingTimer = null;
            }
        }
    }
}
