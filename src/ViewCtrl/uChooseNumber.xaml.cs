/*
 * A stepper that shows and changes the number of normal plugins kept in
 * CState.appData.appPluginData, within 0 to 20. InitData reads the count into widgetCount, shows
 * it, and colours each button grey when its limit is reached and orange otherwise. Both click
 * handlers check widgetCount, ask the plugin data to remove or add one, and then call InitData
 * again so the cached count, the text and the colours follow the store.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using LorroRix.Common;
using LorroRix.Module;


namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uChooseNumber.xaml 的交互逻辑
    /// </summary>
    public partial class uChooseNumber : UserControl
    {
        /// <summary>
        /// A cached copy of the plugin count, refreshed only by InitData, which each handler calls
        /// after every change.
        /// </summary>
        int widgetCount;

        public uChooseNumber()
        {
            InitializeComponent();
            GdMinus.Background = GlobalGdiResources.GetBrush("Nminus");
            GdPlus.Background = GlobalGdiResources.GetBrush("Nplus");
            InitData();
        }

        public void InitData()
        {
            widgetCount = CState.appData.appPluginData.GetNormalPlugin().Count;
            TbCount.Text = widgetCount.ToString();
            if (widgetCount > 0)
            {
                BdMinus.Background = (Brush)ColorHelper.GetBrush("#FF8000");
            }
            else
            {
                BdMinus.Background = (Brush)ColorHelper.GetBrush("#999999");
            }
            // The upper limit is 20, and the plus handler refuses clicks at the same value.
            // Example: at 20 the plus button is grey; after a minus click InitData reads 19 and
            // turns it orange again.
            if (widgetCount == 20)
            {
                BdPlus.Background = (Brush)ColorHelper.GetBrush("#999999");
            }
            else
            {
                BdPlus.Background = (Brush)ColorHelper.GetBrush("#FF8000");
            }
        }

        private void BdMinus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Refuses a click at zero so ReducePlugin is never asked to go below none.
            if (widgetCount == 0)
            {
                return;
            }
            CState.appData.appPluginData.ReducePlugin();
            InitData();
        }

        private void BdPlus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (widgetCount == 20)
            {
                return;
            }
            CState.appData.appPluginData.AddPlugin();
            InitData();
        }
    }
}
