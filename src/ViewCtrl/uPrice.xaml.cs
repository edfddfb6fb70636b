/*
 * A selectable price option card whose public properties copy text into named XAML elements and
 * restyle them on change. IsChecked switches between a filled highlight with white price text and
 * a white-outlined transparent card with orange price text. IsLimitedPur shows or hides a badge
 * grid whose background is set from a bundled bitmap in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using LorroRix.Properties;

namespace LorroRix.ViewCtrl
{
    public partial class uPrice : UserControl
    {
        bool isChecked;
        public uPrice()
        {
            InitializeComponent();
            // Runs the setter with the default false so the unchecked style is applied as soon as
            // the control is built.
            IsChecked = isChecked;
            gridLimitedPur.Background = CState.CvtBmpToBsh(Properties.Resources.LimitedPur);
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (isChecked)
                {
                    border.BorderThickness = new Thickness(0);
                    // FindResource throws if the key is not found; the "as" cast gives a null
                    // background if the resource is not a Brush.
                    border.Background = FindResource("sBrushCommon") as System.Windows.Media.Brush; 
                    tbRealPrice.Foreground = System.Windows.Media.Brushes.White;
                }
                else
                {
                    border.BorderThickness = new Thickness(1);
                    border.BorderBrush = System.Windows.Media.Brushes.White;
                    border.Background = System.Windows.Media.Brushes.Transparent;
                    // RGB 255,136,8 is the same orange that uStep keeps in brushChecked.
                    tbRealPrice.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 136, 8));
                }     
            }
        }

        bool isLimitedPur;
        public bool IsLimitedPur
        {
            get { return isLimitedPur; }
            set {
                isLimitedPur = value;
                // Hidden rather than Collapsed, so the badge keeps its layout space while
                // invisible.
                gridLimitedPur.Visibility = isLimitedPur ? Visibility.Visible : Visibility.Hidden;
            }
        }

        string text;
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                tb.Text = text;
            }
        }

        string price;
        public string Price
        {
            get { return price; }
            set
            {
                price = value;
                tbPrice.Text = price;
            }
        }

        string realPrice;
        public string RealPrice
        {
            get { return realPrice; }
            set
            {
                realPrice = value;
                tbRealPrice.Text = realPrice;
            }
        }
    }
}
