/*
 * Shows one navigation entry. Setting Text copies the string into the tb text block, and setting
 * TypeValue picks one of six resource bitmaps, turned into a brush by CState.CvtBmpToBsh, as
 * gIcon's background.
 */
using System.Windows.Controls;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uNavigationRight.xaml 的交互逻辑
    /// </summary>
    public partial class uNavigationRight : UserControl
    {
        private string text;
        public string Text 
        {
            get { return text; }
            set 
            { 
                text = value;
                // Writes straight through to tb, so the displayed text always follows the last
                // value assigned here.
                tb.Text = text;
            }
        }

        private int typeValue;
        public int TypeValue 
        {
            get { return typeValue; }
            set 
            {
                typeValue = value;
                // Codes 0 to 5 each pick an icon; any other value is still stored but leaves the
                // current background as it is.
                switch (value)
                {
                    case 0:
                        gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_tag);
                        break;
                    case 1:
                        gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_board);
                        break;
                    case 2:
                        gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_repeat);
                        break;
                    case 3:
                        gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.Nsetting);
                        break;
                    case 4:
                        gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_cash);
                        break;
                    case 5:
                        gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_exchangevip);
                        break;
                    default:
                        break;
                }
            }
        }

        public uNavigationRight()
        {
            InitializeComponent();
        }
    }
}
