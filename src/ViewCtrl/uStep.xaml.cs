/*
 * A step-indicator control that shows one step's index, title, button caption and two notes, and
 * styles itself from a ModelStepInfo passed to display. A step whose isSetting is false gets a
 * filled orange button with white text, a white circle and connector, and its number. A step whose
 * isSetting is true gets a grey outlined button, an orange circle and connector, and a completion
 * icon in place of the number. Clicking the step button raises a bubbling routed event that
 * ancestor elements can handle through IsCanClick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorroRix.Model;
using LorroRix.Properties;

namespace LorroRix.ViewCtrl
{
    public partial class uStep : UserControl
    {
        string _stepIndex;
        string _stepTitle;
        string _stepBtn;
        string _stepNote1;
        string _stepNote2;

        /// <summary>
        /// Shared by the button border, button background and the circle and connector fills, so
        /// all of them show the same orange.
        /// </summary>
        SolidColorBrush brushChecked = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        public uStep()
        {
            InitializeComponent();
        }

        public string StepIndex
        {
            get { return _stepIndex; }
            set
            {
                _stepIndex = value;
                stepIndex.Text = _stepIndex;
            }
        }
        public string StepTitle
        {
            get { return _stepTitle; }
            set
            {
                _stepTitle = value;
                stepTitle.Text = _stepTitle;
            }
        }
        public string StepBtn
        {
            get { return _stepBtn; }
            set
            {
                _stepBtn = value;
                stepBtn.Text = _stepBtn;
            }
        }
        public string StepNote1
        {
            get { return _stepNote1; }
            set
            {
                _stepNote1 = value;
                stepNote1.Text = _stepNote1;
            }
        }

        public string StepNote2
        {
            get { return _stepNote2; }
            set
            {
                _stepNote2 = value;
                stepNote2.Text = _stepNote2;
            }
        }

        /// <summary>
        /// Every style property is set in both branches, so calling this again on the same control
        /// restyles it for the new item. The one exception is stepRtl.Visibility, which this method
        /// only ever sets to Hidden.
        /// </summary>
        public void display(ModelStepInfo item)
        {
            // Weight 400 is the OpenType value for normal text, reapplied to both notes on each
            // call.
            stepNote1.FontWeight = FontWeight.FromOpenTypeWeight(400);
            stepNote2.FontWeight = FontWeight.FromOpenTypeWeight(400);
            // Assigns through the properties rather than the fields, so each setter also updates
            // its TextBlock.
            StepIndex = item.stepIndex;
            StepTitle = item.stepTitle;
            StepBtn = item.stepBtn;
            StepNote1 = item.stepNote1;
            StepNote2 = item.stepNote2; 
            if (!item.isSetting)
            {
                // Zero thickness together with a border brush equal to the background makes the
                // button a solid orange block.
                stepBtnBd.BorderThickness = new System.Windows.Thickness(0);
                stepBtnBd.BorderBrush = brushChecked;
                stepBtnBd.Background = brushChecked;
                stepBtn.Foreground = System.Windows.Media.Brushes.White;
                stepElp.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                stepRtl.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                stepComplete.Visibility = Visibility.Hidden;
                stepIndex.Visibility = Visibility.Visible;
            }
            else
            {
                stepBtnBd.BorderThickness = new System.Windows.Thickness(1);
                stepBtnBd.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                stepBtnBd.Background = System.Windows.Media.Brushes.Transparent;
                stepBtn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                 
                stepElp.Fill = brushChecked;
                stepRtl.Fill = brushChecked;
                stepComplete.Visibility = Visibility.Visible;
                // The icon brush is rebuilt from the resource bitmap each time a completed item is
                // displayed.
                stepComplete.Background = CState.CvtBmpToBsh(Properties.Resources.icon_complete);
                stepIndex.Visibility = Visibility.Hidden;
            }
            // Hides the connector after the last step. Because no branch sets it back to Visible,
            // a control that once showed an end step keeps it hidden.
            if (item.isEndStep)
            {
                stepRtl.Visibility = Visibility.Hidden;
            }
        }
         
        private void StepBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Raises the event with this control as the source, so handlers higher in the tree can
            // tell which step was clicked.
            RoutedEventArgs ae = new RoutedEventArgs(IsCanClickEvent, this);
            RaiseEvent(ae);
        }

        /// <summary>
        /// Bubble routing carries the event from this control up through its ancestors until a
        /// handler marks it handled.
        /// </summary>
        public static readonly RoutedEvent IsCanClickEvent = EventManager.RegisterRoutedEvent("clickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        // 声明一个事件：定义事件的结构和登记
        public event RoutedEventHandler IsCanClick
        {
            add
            {
                AddHandler(IsCanClickEvent, value);
            }
            remove
            {
                RemoveHandler(IsCanClickEvent, value);
            }
        }
    }
}
