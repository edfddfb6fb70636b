/*
 * A WPF user control that wraps a text box with an optional star or checkbox marker on the left
 * and delete, edit and eye buttons on the right. Those buttons appear on mouse hover only while
 * the text box is unfocused and the control is not fixed. Clicks, Enter presses, focus changes and
 * text edits are re-raised as bubbling routed events whose source is this control. Dependency
 * property callbacks push values into the named child elements, and the public IsChangeTextBox
 * flag keeps the Text property and the inner box from writing back into each other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{

    /// <summary>
    /// uTextBoxWithIco.xaml 的交互逻辑
    /// </summary>
    public partial class uTextBoxWithIco : UserControl
    {
        public uTextBoxWithIco()
        {
            // The named child elements exist only after InitializeComponent, so the button brushes
            // must be set after it. The eye brush matches the intEyeFlag 0 state.
            InitializeComponent();
            btnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
            btnEdit.Background = GlobalGdiResources.GetBrush("NEdit");
            btnEye.Background = GlobalGdiResources.GetBrush("NEye1");
        }

        /// <summary>
        /// 通知控件拥有者 右侧按钮被点击
        /// </summary>
        public static readonly RoutedEvent DelEvent =
            EventManager.RegisterRoutedEvent("DelEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextBoxWithIco));
        /// <summary>
        ///  通知控件拥有者 右侧按钮被点击
        /// </summary>
        public event RoutedEventHandler DelEventEx
        {
            // Bubbling event, so an ancestor can also listen with AddHandler(DelEvent, ...)
            // instead of this wrapper.
            add { AddHandler(DelEvent, value); }
            remove { RemoveHandler(DelEvent, value); }
        }


        /// <summary>
        ///  编辑按钮被点击
        /// </summary>
        public static readonly RoutedEvent EditEventEvent =
           EventManager.RegisterRoutedEvent("EditEventEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        /// <summary>
        /// Raised from the same shared button handler as the delete event, when the edit button is
        /// pressed.
        /// </summary>
        public event RoutedEventHandler EditEvent
        {
            add { AddHandler(EditEventEvent, value); }
            remove { RemoveHandler(EditEventEvent, value); }
        }


        /// <summary>
        ///  眼睛按钮被点击
        /// </summary>
        public static readonly RoutedEvent EyeEventEvent =
           EventManager.RegisterRoutedEvent("EyeEventEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        /// <summary>
        /// Raised when the eye button is pressed. The control does not change the eye icon itself;
        /// callers update intEyeFlag to switch it.
        /// </summary>
        public event RoutedEventHandler EyeEvent
        {
            add { AddHandler(EyeEventEvent, value); }
            remove { RemoveHandler(EyeEventEvent, value); }
        }


        /// <summary>
        ///  输入框中按下回车
        /// </summary>
        public static readonly RoutedEvent TxtKeyDownEvent =
            EventManager.RegisterRoutedEvent("TxtKeyDownEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        /// <summary>
        /// Raised only for a plain Return press. Ctrl+Return inserts a line break instead and
        /// raises nothing.
        /// </summary>
        public event RoutedEventHandler TxtKeyDown
        {
            add { AddHandler(TxtKeyDownEvent, value); }
            remove { RemoveHandler(TxtKeyDownEvent, value); }
        }

        /// <summary>
        ///  输入框获得焦点
        /// </summary>
        public static readonly RoutedEvent TxtGotFocusEvent =
            EventManager.RegisterRoutedEvent("TxtGotFocusEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        /// <summary>
        /// Raised after the hover buttons have been hidden for the focused text box.
        /// </summary>
        public event RoutedEventHandler TxtGotFocus
        {
            add { AddHandler(TxtGotFocusEvent, value); }
            remove { RemoveHandler(TxtGotFocusEvent, value); }
        }

        /// <summary>
        ///  输入框失去焦点
        /// </summary>
        public static readonly RoutedEvent TxtLostFocusEvent =
           EventManager.RegisterRoutedEvent("TxtLostFocusEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        /// <summary>
        /// Bubbling notification that the inner text box lost keyboard focus.
        /// </summary>
        public event RoutedEventHandler TxtLostFocus
        {
            add { AddHandler(TxtLostFocusEvent, value); }
            remove { RemoveHandler(TxtLostFocusEvent, value); }
        }



        /// <summary>
        ///  输入框文字改变
        /// </summary>
        public static readonly RoutedEvent TxtTextChangedEvent =
           EventManager.RegisterRoutedEvent("TxtTextChangedEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        /// <summary>
        /// Raised after Text has already been updated from the inner box, so handlers read the new
        /// value.
        /// </summary>
        public event RoutedEventHandler TxtTextChanged
        {
            add { AddHandler(TxtTextChangedEvent, value); }
            remove { RemoveHandler(TxtTextChangedEvent, value); }
        }






        /// <summary>
        /// Shows the hover buttons only while the text box is unfocused; a focused box keeps them
        /// Hidden so they do not cover the text being typed.
        /// </summary>
        private void grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (tb != null)
            {
                // A fixed control never shows the buttons on hover, in addition to being
                // read-only.
                if (isFix == true)
                    return;
                btnDel.Visibility = tb.IsFocused == true ? Visibility.Hidden : Visibility.Visible;
                // Edit and eye buttons follow hover only when enabled by their flags; otherwise
                // their visibility is left untouched.
                if (IsEditVisible)
                {
                    btnEdit.Visibility = tb.IsFocused == true ? Visibility.Hidden : Visibility.Visible;
                }
                if (IsEyeVisible)
                {
                    btnEye.Visibility = tb.IsFocused == true ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Delete is always hidden on leave; edit and eye only when their flags are on, mirroring
        /// the mouse-enter logic.
        /// </summary>
        private void grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnDel.Visibility = Visibility.Hidden;
            if (IsEditVisible)
            {
                btnEdit.Visibility = Visibility.Hidden;
            }
            if (IsEyeVisible)
            {
                btnEye.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// One handler serves all three buttons and picks the event by comparing sender. It runs on
        /// the preview tunnel, so any mouse button press triggers it before the button handles the
        /// click.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender == btnDel)
            {
                RoutedEventArgs ma = new RoutedEventArgs(DelEvent, this);
                this.RaiseEvent(ma);
            }
            else if (sender == btnEdit)
            {
                RoutedEventArgs ma = new RoutedEventArgs(EditEventEvent, this);
                this.RaiseEvent(ma);
            }
            else if (sender == btnEye)
            {
                RoutedEventArgs ma = new RoutedEventArgs(EyeEventEvent, this);
                this.RaiseEvent(ma);
            }
        }

        /// <summary>
        /// Ctrl+Return inserts a line break at the caret; a plain Return is reported to the owner
        /// as a key-down event.
        /// </summary>
        private void tb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Modifiers must equal exactly Control, so Ctrl+Shift+Return skips this branch and
            // goes to the else branch.
            if (e.KeyStates == System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Return) && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                TextBox txb = sender as TextBox;
                int index = txb.CaretIndex;
                // Example: "HelloWorld" with caret at 5 becomes "Hello\r\nWorld" and the caret
                // moves to 7, just after the two inserted characters.
                txb.Text = txb.Text.Insert(index, "\r\n");
                // Reassigning Text resets the caret, so it is restored explicitly past the
                // inserted pair.
                txb.CaretIndex = index + 2;
            }
            else
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    RoutedEventArgs ma = new RoutedEventArgs(TxtKeyDownEvent, this);
                    this.RaiseEvent(ma);
                }
            }
        }
        private void tb_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Hides all three buttons regardless of IsEditVisible and IsEyeVisible, because
        /// mouse-enter only shows them while the box is unfocused.
        /// </summary>
        private void tb_GotFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            btnDel.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Hidden;
            btnEye.Visibility = Visibility.Hidden;
            RoutedEventArgs ma = new RoutedEventArgs(TxtGotFocusEvent, this);
            this.RaiseEvent(ma);
        }
        /// <summary>
        /// Only forwards the loss of focus; the buttons reappear on the next mouse enter.
        /// </summary>
        private void txtToDo_LostFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            RoutedEventArgs ma = new RoutedEventArgs(TxtLostFocusEvent, this);
            this.RaiseEvent(ma);
        }
        /// <summary>
        /// Copies the typed text into the Text property and then notifies the owner.
        /// </summary>
        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the flag makes TextPropertyChangedCallback skip writing the same text back
            // into tb, which would reset the caret and re-enter this handler.
            IsChangeTextBox = false;
            Text = tb.Text;
            // The flag must be restored before raising the event, so that a handler setting Text
            // still updates the inner box.
            IsChangeTextBox = true;
            RoutedEventArgs ma = new RoutedEventArgs(TxtTextChangedEvent, this);
            this.RaiseEvent(ma);
        }

        /// <summary>
        /// 输入框的字体大小
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(uTextBoxWithIco), new PropertyMetadata(FontSizePropertyChangedCallback));
        /// <summary>
        /// Sets both the font size and the line height of the inner box, then vertically centres
        /// the star ellipse and the checkbox border on the first text line.
        /// </summary>
        static void FontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                if (e.NewValue != null)
                {
                    double iSize = Convert.ToDouble(e.NewValue);
                    m.tb.FontSize = iSize;
                    TextBlock.SetLineHeight(m.tb, iSize);
                    // Reads tb.FontSize after it was set, so the new size is used. Example:
                    // padding top 2, size 14, ellipse height 8 gives a top margin of 2 + (14 - 8)
                    // / 2 = 5.
                    m.ellipse.Margin = new Thickness(0, m.tb.Padding.Top + (m.tb.FontSize - m.ellipse.Height) / 2, 0, 0);
                    m.border.Margin = new Thickness(0, m.tb.Padding.Top + (m.tb.FontSize - m.border.Height) / 2, 0, 0);
                }
            }
        }
        /// <summary>
        /// 前景色
        /// </summary>
        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(uTextBoxWithIco), new PropertyMetadata(ForegroundPropertyChangedCallback));
        /// <summary>
        /// A non-Brush value becomes null through the as-cast and is passed on to tb.
        /// </summary>
        static void ForegroundPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                m.tb.Foreground = e.NewValue as Brush;
            }
        }
        /// <summary>
        /// 内部数值
        /// </summary>
        public string Text
        {
            // A null value reads back as an empty string, so callers never get null.
            get { return (string)GetValue(TextProperty) ?? ""; }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(uTextBoxWithIco), new PropertyMetadata(TextPropertyChangedCallback));
        /// <summary>
        /// Pushes outside changes into the inner box unless the change came from tb_TextChanged,
        /// which clears IsChangeTextBox.
        /// </summary>
        static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null && m.IsChangeTextBox)
            {
                // Formatting with "{0}" turns a null value into an empty string.
                m.tb.Text = string.Format("{0}", e.NewValue);

            }
        }
        /// <summary>
        /// 显示文字
        /// </summary>
        public string TextFlag
        {
            get { return (string)GetValue(TextFlagProperty); }
            set { SetValue(TextFlagProperty, value); }
        }
        public static readonly DependencyProperty TextFlagProperty =
            DependencyProperty.Register("TextFlag", typeof(string), typeof(uTextBoxWithIco), new PropertyMetadata(TextFlagPropertyChangedCallback));
        /// <summary>
        /// Writes the label text into tbFlag; null becomes an empty string.
        /// </summary>
        static void TextFlagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                m.tbFlag.Text = string.Format("{0}", e.NewValue);
            }
        }

        /// <summary>
        /// 是否显示方框
        /// </summary>
        public bool NotShowIcon
        {
            get { return (bool)GetValue(NotShowIconProperty); }
            set { SetValue(NotShowIconProperty, value); }
        }
        public static readonly DependencyProperty NotShowIconProperty =
            DependencyProperty.Register("NotShowIcon", typeof(bool), typeof(uTextBoxWithIco), new PropertyMetadata(NotShowIconPropertyChangedCallback));
        /// <summary>
        /// Only a true value collapses the border. Setting it back to false does not show it again;
        /// only a later TypeFlag change to 2 does.
        /// </summary>
        static void NotShowIconPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                bool IsSh = (bool)e.NewValue;
                if (IsSh)
                {
                    m.border.Visibility = Visibility.Collapsed;
                }
            }
        }



        /// <summary>
        /// 0 无 1 星星 2 勾选
        /// </summary>
        public int TypeFlag
        {
            get { return (int)GetValue(TypeFlagProperty); }
            set { SetValue(TypeFlagProperty, value); }
        }
        /// <summary>
        /// Public switch shared between tb_TextChanged and TextPropertyChangedCallback; while
        /// false, Text changes are not copied into tb.
        /// </summary>
        public bool IsChangeTextBox = true;
        public static readonly DependencyProperty TypeFlagProperty =
            DependencyProperty.Register("TypeFlag", typeof(int), typeof(uTextBoxWithIco), new PropertyMetadata(TypeFlagPropertyChangedCallback));
        /// <summary>
        /// WPF calls this only when the value changes, and the default is 0, so an initial 0 leaves
        /// the layout from the markup unchanged.
        /// </summary>
        static void TypeFlagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                int intFlag = Convert.ToInt32(e.NewValue);
                UpdateStaus(m, intFlag);
            }
        }
        /// <summary>
        /// Switches the left marker and shifts the text right to make room for it, keeping tb's
        /// top, right and bottom margins.
        /// </summary>
        static void UpdateStaus(uTextBoxWithIco m, int intflag)
        {
            Thickness th = new Thickness(m.tb.Margin.Left, m.tb.Margin.Top, m.tb.Margin.Right, m.tb.Margin.Bottom);
            switch (intflag)
            {
                // Star: shows the ellipse, collapses the checkbox border and indents the text by
                // 18.
                case 1://星星                    
                    m.ellipse.Visibility = Visibility.Visible;
                    m.border.Visibility = Visibility.Collapsed;

                    th.Left = 18d;
                    m.tb.Margin = th;
                    break;

                // Checkbox: the border is shown only when NotShowIcon is false, but the 28 indent
                // applies in either case.
                case 2://勾选
                    m.ellipse.Visibility = Visibility.Collapsed;
                    if (!m.NotShowIcon)
                    {
                        m.border.Visibility = Visibility.Visible;
                    }

                    th.Left = 28d;
                    m.tb.Margin = th;
                    break;
                // Any value other than 1 or 2, such as 5 or -1, is handled like 0: no marker and
                // no indent.
                default://0
                    m.ellipse.Visibility = Visibility.Collapsed;
                    m.border.Visibility = Visibility.Collapsed;
                    th.Left = 0d;
                    m.tb.Margin = th;
                    break;
            }
        }


        /// <summary>
        /// 键盘 鼠标进入时 是否显示编辑按钮
        /// </summary>
        public bool IsEditVisible
        {
            get { return (bool)GetValue(IsEditVisibleProperty); }
            set { SetValue(IsEditVisibleProperty, value); }
        }
        /// <summary>
        /// No change callback; the value is read only on mouse enter and leave. It defaults to
        /// false, so the edit button stays as set in the markup.
        /// </summary>
        public static readonly DependencyProperty IsEditVisibleProperty =
            DependencyProperty.Register("IsEditVisible", typeof(bool), typeof(uTextBoxWithIco));


        /// <summary>
        /// 键盘 鼠标进入时 是否显示眼睛按钮
        /// </summary>
        public bool IsEyeVisible
        {
            get { return (bool)GetValue(IsEyeVisibleProperty); }
            set { SetValue(IsEyeVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsEyeVisibleProperty =
            DependencyProperty.Register("IsEyeVisible", typeof(bool), typeof(uTextBoxWithIco), new PropertyMetadata(IsEyeVisiblePropertyChangedCallback));
        /// <summary>
        /// The right-side buttons are placed by right margin. With the eye shown, edit moves to 44
        /// and eye sits at 22; otherwise edit takes 22 and eye keeps its previous margin.
        /// </summary>
        static void IsEyeVisiblePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                bool ret = Convert.ToBoolean(e.NewValue);
                if (ret)
                {
                    m.btnEdit.Margin = new Thickness(0, 0, 44, 0);
                    m.btnEye.Margin = new Thickness(0, 0, 22, 0);
                }
                else
                {
                    m.btnEdit.Margin = new Thickness(0, 0, 22, 0);
                }
            }
        }

        /// <summary>
        /// 0 不显示 1 显示
        /// </summary>
        public string intEyeFlag
        {
            get { return (string)GetValue(intEyeFlagProperty); }
            set { SetValue(intEyeFlagProperty, value); }
        }
        public static readonly DependencyProperty intEyeFlagProperty =
            DependencyProperty.Register("intEyeFlag", typeof(string), typeof(uTextBoxWithIco), new PropertyMetadata(intEyeFlagPropertyChangedCallback));
        /// <summary>
        /// Converts the string to a number: null gives 0, and a non-numeric string makes
        /// Convert.ToInt32 throw a FormatException.
        /// </summary>
        static void intEyeFlagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                int intFlag = Convert.ToInt32(e.NewValue);
                switch (intFlag)
                {
                    // The default label shares the 0 branch, so any value other than 1 shows the
                    // closed-eye icon and the "display" tooltip.
                    default:
                    case 0://不显示
                        m.btnEye.Background = GlobalGdiResources.GetBrush("NEye1");
                        m.btnEye.ToolTip = ResourceUtils.GetResource("ButtonDspBoardTip");
                        break;

                    // In state 1 the icon shows the open eye and the tooltip offers hiding. The
                    // mFormType "Board" branch uses these same tooltip keys.
                    case 1://显示
                        m.btnEye.Background = GlobalGdiResources.GetBrush("NEye2");
                        m.btnEye.ToolTip = ResourceUtils.GetResource("ButtonHiddenBoardTip");
                        break;

                }
            }
        }
        /// <summary>
        /// 0 不显示 1 显示
        /// </summary>
        public int intEnableStatusText
        {
            get { return (int)GetValue(intEnableStatusTextProperty); }
            set { SetValue(intEnableStatusTextProperty, value); }
        }
        public static readonly DependencyProperty intEnableStatusTextProperty =
            DependencyProperty.Register("intEnableStatusText", typeof(int), typeof(uTextBoxWithIco), new PropertyMetadata(intEnableStatusTextPropertyChangedCallback));
        /// <summary>
        /// 1 shows the status text; every other value, including the default 0, hides it while
        /// still keeping its layout space.
        /// </summary>
        static void intEnableStatusTextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                int intFlag = Convert.ToInt32(e.NewValue);
                switch (intFlag)
                {

                    case 1:
                        m.tbStatusText.Visibility = System.Windows.Visibility.Visible;
                        break;
                    default:
                    case 0:
                        m.tbStatusText.Visibility = System.Windows.Visibility.Hidden;
                        break;
                }
            }
        }

        public string mFormType
        {
            get { return (string)GetValue(mFormTypeProperty); }
            set { SetValue(mFormTypeProperty, value); }
        }
        public static readonly DependencyProperty mFormTypeProperty =
            DependencyProperty.Register("mFormType", typeof(string), typeof(uTextBoxWithIco), new PropertyMetadata(mFormTypePropertyChangedCallback));
        /// <summary>
        /// Chooses the statistics visibility and the button tooltips by form type. The comparison
        /// is exact and case-sensitive, and any other value, including null, changes nothing.
        /// </summary>
        static void mFormTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                string intFlag =string.Format("{0}", e.NewValue);
                if (intFlag == "Board")
                {
                    m.tbMemoStatistics.Visibility = Visibility.Visible;
                    m.btnDel.ToolTip = ResourceUtils.GetResource("ButtonDeleteBoardTip");
                    m.btnEdit.ToolTip = ResourceUtils.GetResource("ButtonEditBoardTip");
                    // Reads the current intEyeFlag so the eye tooltip matches its icon whether
                    // this property or intEyeFlag is set first; a null flag converts to 0.
                    if (Convert.ToInt32(m.intEyeFlag) == 1)
                    {
                        m.btnEye.ToolTip = ResourceUtils.GetResource("ButtonHiddenBoardTip");
                    }
                    else
                    {
                        m.btnEye.ToolTip = ResourceUtils.GetResource("ButtonDspBoardTip");
                    }
                }
                else if (intFlag == "Plan")
                {
                    m.tbMemoStatistics.Visibility = Visibility.Collapsed;
                    m.btnDel.ToolTip = ResourceUtils.GetResource("ButtonDeletePlanTip");
                    m.btnEdit.ToolTip = ResourceUtils.GetResource("ButtonEditPlanTip");
                }
                else if (intFlag == "Tag")//tbStatistics
                {
                    m.tbMemoStatistics.Visibility = Visibility.Visible;
                    // Tag moves the statistics text 120 in from the right, making room beside it
                    // for the memo statistics.
                    m.tbStatistics.Margin = new Thickness(0, 0, 120, 0);
                    m.tbStatistics.ToolTip = ResourceUtils.GetResource("TagTodoStatisticsTip");
                    m.tbMemoStatistics.ToolTip = ResourceUtils.GetResource("TagMemoStatisticsTip");
                    m.btnDel.ToolTip = ResourceUtils.GetResource("ButtonDeleteTagTip");
                }
            }
        }

        public bool isFix
        {
            get { return (bool)GetValue(isFixProperty); }
            set { SetValue(isFixProperty, value); }
        }
        public static readonly DependencyProperty isFixProperty =
             DependencyProperty.Register("isFix", typeof(bool), typeof(uTextBoxWithIco), new PropertyMetadata(isFixPropertyChangedCallback));
        /// <summary>
        /// Mirrors the flag onto tb.IsReadOnly. Together with the check in grid_MouseEnter, a fixed
        /// control can be neither edited nor shows its hover buttons.
        /// </summary>
        static void isFixPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithIco m = sender as uTextBoxWithIco;
            if (m != null)
            {
                bool IsSh = (bool)e.NewValue;
                if (IsSh)
                {
                    m.tb.IsReadOnly = true;
                }
                else
                {
                    m.tb.IsReadOnly = false;
                }
            }
        }


    }
}
