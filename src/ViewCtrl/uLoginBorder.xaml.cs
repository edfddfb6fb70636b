/*
 * Code-behind for a bordered login entry. SetInfo fills the left grid's background and the text
 * block, which InitializeComponent creates.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uLoginBorder.xaml 的交互逻辑
    /// </summary>
    public partial class uLoginBorder : Border
    {
        public uLoginBorder()
        {
            InitializeComponent();
        }

        public void SetInfo(Brush left, string text)
        {
            this.gridLeft.Background = left;
            this.tb.Text = text;
        }
    }
}
