/*
 * Drives a seven-part step bar. The constructor paints the first grid with its normal brush and
 * the other six with their _Gray variants, ties the seven text blocks to resource keys, and sets
 * right margins according to CState.sysLanguage. DisplayStep then repaints the whole bar for a
 * step number from 0 to 6. Each call overwrites every background instead of adjusting the previous
 * state. Grid brushes come from GlobalGdiResources by name, while the six BdStep elements get
 * colors from ColorHelper by hex string.
 */
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uStepBar.xaml 的交互逻辑
    /// </summary>
    public partial class uStepBar : UserControl
    {

        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        public uStepBar()
        {
            InitializeComponent();
            // The grids start out the same as DisplayStep(0) would leave them. The BdStep
            // backgrounds are not set here, so they keep their XAML values until DisplayStep is
            // first called.
            GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
            GdStep2.Background = GlobalGdiResources.GetBrush("NStep2_Gray");
            GdStep3.Background = GlobalGdiResources.GetBrush("NStep3_Gray");
            GdStep4.Background = GlobalGdiResources.GetBrush("NStep4_Gray");
            GdStep5.Background = GlobalGdiResources.GetBrush("NStep5_Gray");
            GdStep6.Background = GlobalGdiResources.GetBrush("NStep6_Gray");
            GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

            // Labels are given as resource keys through SetDynamicResourceKey rather than as
            // literal text; only the keys are fixed in code.
            TbStep1.SetDynamicResourceKey(TextBlock.TextProperty, "TodoBoard");
            TbStep2.SetDynamicResourceKey(TextBlock.TextProperty, "EssaySetting");
            TbStep3.SetDynamicResourceKey(TextBlock.TextProperty, "TagManagement");
            TbStep4.SetDynamicResourceKey(TextBlock.TextProperty, "CalendarSchedule");
            TbStep5.SetDynamicResourceKey(TextBlock.TextProperty, "CalendarManagement");
            TbStep6.SetDynamicResourceKey(TextBlock.TextProperty, "WeatherTime");
            TbStep7.SetDynamicResourceKey(TextBlock.TextProperty, "OtherText");

            // Only the right margin is set, with different spacing per label in each branch. For
            // example, TbStep3 gets 32 when sysLanguage is true and 40 otherwise. TbStep7 is never
            // touched in either branch, so it keeps its XAML margin.
            if (CState.sysLanguage)
            {
                TbStep1.Margin = new System.Windows.Thickness(0, 0, 32, 0);
                TbStep2.Margin = new System.Windows.Thickness(0, 0, 32, 0);
                TbStep3.Margin = new System.Windows.Thickness(0, 0, 32, 0);
                TbStep4.Margin = new System.Windows.Thickness(0, 0, 32, 0);
                TbStep5.Margin = new System.Windows.Thickness(0, 0, 32, 0);
                TbStep6.Margin = new System.Windows.Thickness(0, 0, 45, 0);
                // The early return is what stops the values below from overwriting these. Without
                // it, the true branch would have no visible effect.
                return;
            }
            // Reached only when sysLanguage is false; these values differ per label, from 10 for
            // TbStep5 to 40 for TbStep3.
            TbStep1.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            TbStep2.Margin = new System.Windows.Thickness(0, 0, 32, 0);
            TbStep3.Margin = new System.Windows.Thickness(0, 0, 40, 0);
            TbStep4.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            TbStep5.Margin = new System.Windows.Thickness(0, 0, 10, 0);
            TbStep6.Margin = new System.Windows.Thickness(0, 0, 38, 0);
        }

        #endregion

        #region 设置步骤条显示

        /// <summary>
        /// 设置步骤条显示
        /// </summary>
        /// <param name="step"></param>
        public void DisplayStep(int step)
        {
            // Every case follows one rule: for step n, GdStep1 through GdStep(n+1) get the normal
            // brush and the rest get the _Gray brush, while BdStep1 through BdStepn get #FFCC00
            // and the rest #666666. For example, step 3 gives normal grids 1–4, gray grids 5–7,
            // #FFCC00 on BdStep1–3 and #666666 on BdStep4–6. A value outside 0–6 matches no case,
            // so the previous look stays. Each case sets all thirteen backgrounds, so changing a
            // brush means editing every case.
            switch (step)
            {
                // In step 0 GdStep1 is already lit but no BdStep is; GdStep1 keeps NStep1 in every
                // case.
                case 0: // 尚未开始
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2_Gray");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3_Gray");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4_Gray");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5_Gray");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6_Gray");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

                    // BdStep colors are hex strings rather than named resources, so changing them
                    // means editing each case here.
                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#666666");
                    break;

                // Step 1 lights the second grid and the first BdStep, one grid ahead of the BdStep
                // elements as in every case.
                case 1: // 第1步
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3_Gray");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4_Gray");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5_Gray");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6_Gray");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#666666");
                    break;

                case 2: // 第2步
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4_Gray");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5_Gray");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6_Gray");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#666666");
                    break;

                case 3: // 第3步
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5_Gray");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6_Gray");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#666666");
                    break;

                case 4: // 第4步
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6_Gray");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#666666");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#666666");
                    break;

                case 5: // 第5步
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7_Gray");

                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#666666");
                    break;

                // Step 6 is the highest handled value: all seven grids use their normal brush and
                // all six BdStep elements are #FFCC00.
                case 6: // 第6步
                    GdStep1.Background = GlobalGdiResources.GetBrush("NStep1");
                    GdStep2.Background = GlobalGdiResources.GetBrush("NStep2");
                    GdStep3.Background = GlobalGdiResources.GetBrush("NStep3");
                    GdStep4.Background = GlobalGdiResources.GetBrush("NStep4");
                    GdStep5.Background = GlobalGdiResources.GetBrush("NStep5");
                    GdStep6.Background = GlobalGdiResources.GetBrush("NStep6");
                    GdStep7.Background = GlobalGdiResources.GetBrush("NStep7");

                    BdStep1.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep2.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep3.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep4.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep5.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    BdStep6.Background = (Brush)ColorHelper.GetBrush("#FFCC00");
                    break;
            }
        }

        #endregion 设置步骤条显示

    }
}
