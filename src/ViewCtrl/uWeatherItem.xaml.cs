/*
 * A weather row showing a date, weather text and temperature, all drawn in the one brush the
 * caller passes to UpdateData.
 */
using System.Windows.Controls;
using System.Windows.Media;


namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uWeatherItem.xaml 的交互逻辑
    /// </summary>
    public partial class uWeatherItem : UserControl
    {
        public uWeatherItem()
        {
            InitializeComponent();
        }

        public void UpdateData( string date, string weather, string temp, Brush mFontColor)
        {
            TbDate.Text = date;
            TbDate.Foreground = mFontColor;

            TbWeather.Text = weather;
            TbWeather.Foreground = mFontColor;

            // Only the exact string "- -" is centred. Any other value, including an empty string,
            // is right-aligned like a reading.
            if (temp == "- -")
            {
                TbTemp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            else
            {
                TbTemp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
           
            TbTemp.Text = temp;
            TbTemp.Foreground = mFontColor;
        }
    }
}
