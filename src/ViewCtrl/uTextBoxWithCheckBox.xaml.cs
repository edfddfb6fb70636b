/*
 * A WPF user control that shows a text, a count and a check box and exposes them as four
 * dependency properties: Id, Text, Count and IsChecked. Each property's change callback copies the
 * new value into the CLR property of the same name. That setter stores it in a backing field,
 * pushes it into the child element tb, tbCnt or chk (Id has none), and raises PropertyChanged. A
 * click on the inner check box is re-raised as the bubbling routed event CheckBoxCLick. Assigning
 * a CLR property directly updates the field and child element but not the dependency property
 * value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uTextBoxWithCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class uTextBoxWithCheckBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The callback formats the incoming value with string.Format("{0}"), so a bound value is
        /// always stored as a string.
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(string), typeof(uTextBoxWithCheckBox), new PropertyMetadata(IdPropertyChangedCallback));

        private string _id;
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private static void IdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithCheckBox uTextBoxWithCheckBox = sender as uTextBoxWithCheckBox;
            if (uTextBoxWithCheckBox != null)
            {
                // For example, a NewValue of 5 is stored as "5", and a null NewValue becomes an
                // empty string.
                uTextBoxWithCheckBox.Id = string.Format("{0}", e.NewValue);
            }

        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(uTextBoxWithCheckBox), new PropertyMetadata(TextPropertyChangedCallback));
        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // The tb element is created by InitializeComponent, so this setter depends on the
                // constructor having run first.
                this.tb.Text = _text;
                this.RaisePropertyChanged("Text");
            }
        }

        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithCheckBox uTextBoxWithCheckBox = sender as uTextBoxWithCheckBox;
            if (uTextBoxWithCheckBox != null)
            {
                // As with Id, a null binding value reaches the text box as an empty string rather
                // than null.
                uTextBoxWithCheckBox.Text = string.Format("{0}", e.NewValue);
            }
        }

        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(string), typeof(uTextBoxWithCheckBox), new PropertyMetadata(CountPropertyChangedCallback));
        private string _count;
        public string Count
        {
            get { return _count; }
            set
            {
                _count = value;
                this.tbCnt.Text = _count;
                // The tooltip is looked up by resource key and set again on every Count change,
                // whatever the count value is.
                ToolTipService.SetToolTip(this.tbCnt, ResourceUtils.GetResource("TextIncompleteCountTip"));
                this.RaisePropertyChanged("Count");
            }
        }

        private static void CountPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithCheckBox uTextBoxWithCheckBox = sender as uTextBoxWithCheckBox;
            if (uTextBoxWithCheckBox != null)
            {
                uTextBoxWithCheckBox.Count = string.Format("{0}", e.NewValue);
            }
        }

        /// <summary>
        /// The value is registered as a string while the CLR property is bool. The callback
        /// converts with Convert.ToBoolean, so "True" or "false" parse, null yields false, and any
        /// other string throws a FormatException.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(string), typeof(uTextBoxWithCheckBox), new PropertyMetadata(IsCheckedPropertyChangedCallback));
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value;
                // chk.IsChecked is a nullable bool, but only true or false is ever assigned from
                // here.
                this.chk.IsChecked = _isChecked;
                this.RaisePropertyChanged("IsChecked");
            }
        }

        private static void IsCheckedPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextBoxWithCheckBox uTextBoxWithCheckBox = sender as uTextBoxWithCheckBox;
            if (uTextBoxWithCheckBox != null)
            {
                uTextBoxWithCheckBox.IsChecked = Convert.ToBoolean(e.NewValue);
            }
        }

        /// <summary>
        /// The event bubbles, so any ancestor element can handle it by its routed event name.
        /// </summary>
        public static readonly RoutedEvent CheckBoxCLickEvent = EventManager.RegisterRoutedEvent("CheckBoxCLick", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler CheckBoxCLick
        {
            add { this.AddHandler(CheckBoxCLickEvent, value); }
            remove { this.RemoveHandler(CheckBoxCLickEvent, value); }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The new args name this control as the source, so handlers see the user control
            // rather than the inner check box.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(uTextBoxWithCheckBox.CheckBoxCLickEvent, this);
            RaiseEvent(newEventArgs);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // The null check means nothing is raised while no listener is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public uTextBoxWithCheckBox()
        {
            // This builds the tb, tbCnt and chk elements that the Text, Count and IsChecked
            // setters write to.
            InitializeComponent();
           
        }
    }
}
