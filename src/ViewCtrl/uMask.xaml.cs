/*
 * An overlay that shows help text for one of five pages and hides when clicked. Setting MaskType,
 * from XAML or code, fires a callback that fills tbContent with the bullet list for that type. A
 * left click hides the overlay and writes 1 under that type's INI key in the shared settings. For
 * types 1 and 2 the click also tells the start window to refresh its masks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uMask.xaml 的交互逻辑
    /// </summary>
    public partial class uMask : UserControl
    {
        /// <summary>
        /// This is registered with no default, so MaskType starts at 0, which matches no case. The
        /// callback runs only when the value changes, so it does not fire for 0 and tbContent stays
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty MaskTypeProperty =
            DependencyProperty.Register(
                name: "MaskType",
                propertyType: typeof(int),
                ownerType: typeof(uMask),
                typeMetadata: new PropertyMetadata(new PropertyChangedCallback(MaskTypePropertyChangedCallback)));

        public uMask()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes tbContent directly. A later change of MaskType to a value from 1 to 5
        /// overwrites any text set here.
        /// </summary>
        public string Text
        {
            get
            {
                return this.tbContent.Text;
            }
            set
            {
                this.tbContent.Text = value;
            }
        }

        public bool IsView
        {
            get
            {
                return this.Visibility == Visibility.Visible;
            }
            set
            {
                // Uses Hidden rather than Collapsed, so the overlay keeps its layout space while
                // it is invisible.
                this.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public int MaskType
        {
            get { return (int)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        #region 依赖属性

        /// <summary>
        /// 依赖属性的回调函数
        /// </summary>
        private static void MaskTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not uMask ctrl)
            {
                return;
            }

            // Convert.ToInt32 turns the boxed new value into the case number. Any value outside 1
            // to 5 falls to default and keeps the current text.
            switch (Convert.ToInt32(e.NewValue))
            {
                case 1: ctrl.tbContent.Text = "● 点击空白区域，新建任务\n● 鼠标双击任务，完成任务\n● 点击任务内容，编辑对应任务\n● " +
                        "编辑状态下，鼠标点击空白，保存编辑\n● 鼠标按住任务前面的圆点，可拖动任务进行排序\n● 点击看板标签 / Done，可切换到对应页面\n● " +
                        "看板透明度、图层、字体、字号请访问【设置】【看板】内设置";
                    break;
                case 2: ctrl.tbContent.Text = "● 这里显示所有已经完成的任务，按任务的完成时间聚合、排序\n● 已完成的任务，无法编辑\n● 鼠标双击任务，将任务还原到看板"; break;
                case 3: ctrl.tbContent.Text = "● 点击空白区域，新建标签\n● 点击标签内容，编辑标签\n● 编辑状态下，点击空白区域将保存修改\n● 购买同步服务后，标签会同步其它端"; break;
                case 4: ctrl.tbContent.Text = "● 看板：每个看板可用标签设置独立的待办过滤规则，一个待办可以显示在多个看板上\n● 点击空白区域，新建看板\n● 点击看板名字，编辑对应看板\n● 编辑看板可修改看板的显示模式，透明度等"; break;
                case 5: ctrl.tbContent.Text = "● 重复待办：将根据设置的规则，在启动应用后，自动创建和重复待办内容、标签相同的待办事项\n● 可以选择每周、每月中的多天触发自动创建待办事项" +
                        "\n● 重复待办也可以设置标签，在创建待办事项后，待办事项也会有同样的标签\n● 点击空白区域，新建重复待办";break;
                default: break;
            }
        }

        #endregion

        private void uBorderTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The overlay hides before the switch, so it disappears even for a MaskType outside 1
            // to 5, which writes nothing.
            this.IsView = false;
            switch (this.MaskType)
            {
                // After storing the value, types 1 and 2 call RefreshMask on the start window;
                // types 3 to 5 only hide.
                case 1: CState.ini.IniWriteInt(CString.iniSection, CString.iniMask1, 1); CState.fStart.RefreshMask(); break;
                case 2: CState.ini.IniWriteInt(CString.iniSection, CString.iniMask2, 1); CState.fStart.RefreshMask(); break;
                case 3: CState.ini.IniWriteInt(CString.iniSection, CString.iniMask3, 1); this.IsView = false; break;
                case 4: CState.ini.IniWriteInt(CString.iniSection, CString.iniMask4, 1); this.IsView = false; break;
                case 5: CState.ini.IniWriteInt(CString.iniSection, CString.iniMask5, 1); this.IsView = false; break;
                default: break;
            }
        }
    }
}
