/*
 * A clickable login row. InitData fills in the icon, label and button text once. ChangeData then
 * switches the row between a login button and an unbind button. Presses on those parts become the
 * bubbling Login and UnBind routed events, which a parent handles. IsCanClick gates only the Login
 * event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    public partial class uLoginItem : Border
    {
        public uLoginItem()
        {
            InitializeComponent();
        }
        public void InitData(Brush icon, string loginTxt, string loginBtn, int val = 40, int left = 66)
        {
            // The label font is 15 when CState.sysLanguage is true and 12 otherwise; nothing else
            // here depends on that flag.
            if (CState.sysLanguage)
            {
                this.TbLogin.FontSize = 15;
            }
            else
            {
                this.TbLogin.FontSize = 12;
            }

            this.GridIcon.Background = icon;
            // The icon is a val-by-val square (40 by default) and the label starts left units in
            // (66 by default); changing one does not move the other.
            this.GridIcon.Width = this.GridIcon.Height = val;
            this.TbLogin.Margin = new Thickness(left, 0, 0, 0);
            this.TbLogin.Text = loginTxt;
            this.LoginBtn.Text = loginBtn;
            this.UnBindBtn.Text = ResourceUtils.GetResource("UnBingText");
        }
        #region 状态改变
        /// <summary>
        /// 状态标志  false 绑定 true 解绑
        /// </summary>
        public void ChangeData(string loginBtn, bool isChecked, bool isUnbind = true)
        {
            // A null or empty loginBtn keeps the current button text, so callers can change only
            // the state.
            if (!string.IsNullOrEmpty(loginBtn))
            {
                this.LoginBtn.Text = loginBtn;
            }
            // Checked collapses the login border and shows the unbind border only when isUnbind is
            // true; unchecked restores the gradient login button and always hides unbind.
            if (isChecked)
            {
                this.LoginBd.BorderBrush = Brushes.White;
                this.LoginBd.Background = Brushes.Transparent;
                this.LoginBd.Visibility = Visibility.Collapsed;
                this.UnBingBd.Visibility = isUnbind ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                this.LoginBd.BorderBrush = Brushes.Transparent;
                this.LoginBd.Background = this.FindResource("sBrushButton") as LinearGradientBrush;
                this.LoginBd.Visibility = Visibility.Visible;
                this.UnBingBd.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Defaults to false, so Login is never raised until a caller enables it; the setter also
        /// swaps the cursor to Hand or Arrow to show whether a press will act.
        /// </summary>
        public bool IsCanClick
        {
            get
            {
                return _IsCanClick;
            }
            set
            {
                _IsCanClick = value;
                if (value)
                {
                    this.LoginBtn.Cursor = System.Windows.Input.Cursors.Hand;
                }
                else
                {
                    this.LoginBtn.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }
        #endregion

        #region 登录事件
        private void Login_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsCanClick)
            {
                RoutedEventArgs events = new RoutedEventArgs(LoginEvent, this);
                this.RaiseEvent(events);
            }
        }
        public static readonly RoutedEvent LoginEvent = EventManager.RegisterRoutedEvent("LoginEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        private bool _IsCanClick;

        public event RoutedEventHandler Login
        {
            add
            {
                this.AddHandler(LoginEvent, value);
            }
            remove
            {
                this.RemoveHandler(LoginEvent, value);
            }
        }
        #endregion

        #region 解绑事件
        /// <summary>
        /// Raises UnBind on every press without checking IsCanClick; only ChangeData decides
        /// whether the unbind border can be seen.
        /// </summary>
        private void UnBind_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs events = new RoutedEventArgs(UnBindEvent, this);
            this.RaiseEvent(events);
        }
        public static readonly RoutedEvent UnBindEvent = EventManager.RegisterRoutedEvent("UnBindEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        public event RoutedEventHandler UnBind
        {
            add
            {
                this.AddHandler(UnBindEvent, value);
            }
            remove
            {
                this.RemoveHandler(UnBindEvent, value);
            }
        }
        #endregion
    }
}
