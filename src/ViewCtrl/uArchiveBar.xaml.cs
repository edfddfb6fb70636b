/*
 * Provides a toolbar control with two clickable areas. The filter area raises the bubbling
 * OpenFilter routed event so an ancestor can show the filter panel. The export area writes a
 * spreadsheet to the desktop through ExportEvent and reports success in a WinMessage dialog. The
 * constructor gives both areas their brushes and localized tooltips.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Lierda.WPFHelper;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uArchiveBar.xaml 的交互逻辑
    /// </summary>
    public partial class uArchiveBar : UserControl
    {
        public uArchiveBar()
        {
            InitializeComponent();

            this.GdFilter.Background = GlobalGdiResources.GetBrush("NFilter");
            GdExport.Background = GlobalGdiResources.GetBrush("NExport");

            ResourceUtils.SetDynamicResourceKey(this.GdFilter, FrameworkElement.ToolTipProperty, "ButtonFilterTip");
            ResourceUtils.SetDynamicResourceKey(this.GdExport, FrameworkElement.ToolTipProperty, "ButtonExportTip");
                
        }

        /// <summary>
        /// 筛选
        /// </summary>
        public event RoutedEventHandler OpenFilter
        {
            add
            {
                this.AddHandler(OpenFilterEvent, value);
            }
            remove
            {
                this.RemoveHandler(OpenFilterEvent, value);
            }
        }

        /// <summary>
        /// Registered with Bubble routing, so handlers attached on any ancestor element receive the
        /// event after the bar raises it.
        /// </summary>
        public static readonly RoutedEvent OpenFilterEvent = EventManager.RegisterRoutedEvent("OpenFilter",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        /// <summary>
        /// 导出到桌面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GdExport_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string fileName = string.Format("小黄条导出{0:yyyyMMdd}.xlsx", DateTime.Now);
                // The loop picks the first free name: the dated base name first, then _1, _2 and
                // so on. If the base file and _1 both exist, it stops at _2. The date is read
                // again on each pass.
                int num = 0;
                while (true)
                {
                    if (!System.IO.File.Exists(System.IO.Path.Combine(desktopDir, fileName))) break;
                    num++;
                    fileName = string.Format("小黄条导出{0:yyyyMMdd}_{1}.xlsx", DateTime.Now, num);
                }
                    // A false result means the export threw and ExportFile swallowed the
                    // exception, so in that case neither a dialog nor an error message appears.
                    var result = ExportFile(System.IO.Path.Combine(desktopDir, fileName));
                    if (result)
                    {
                        var winMessage = new WinMessage();
                        winMessage.ShowMessage(ResourceUtils.GetResource("ExportSuccessTip"), ResourceUtils.GetResource("ExportSuccessMsg") + fileName, ResourceUtils.GetResource("ButtonConfirmText"));
                        winMessage.ShowDialog();
                    }
            }
            catch (Exception ex)
            {
                // Reached for errors outside ExportFile, such as the desktop path lookup or
                // showing the dialog; the event is still marked handled below.
                MessageBox.Show(ex.Message);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 打开筛选界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GdFilter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rea = new RoutedEventArgs(OpenFilterEvent, this);
            this.RaiseEvent(rea);
        }

        /// <summary>
        /// 导出文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool ExportFile(string fileName)
        {
            // Any exception from ExportEvent becomes false, so the caller learns only success or
            // failure, not the cause.
            try
            {
                var excelUtil = new ExportEvent();
                excelUtil.ExportFile(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
