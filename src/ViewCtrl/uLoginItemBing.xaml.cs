/*
 * Code-behind for a login entry that also shows whether a binding exists. SetInfo sets the left
 * background, the label and a status text in the current language.
 */
using System.Windows.Controls;
using System.Windows.Media;
using static LorroRix.CLanguage;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uLoginItemBing.xaml 的交互逻辑
    /// </summary>
    public partial class uLoginItemBing : Border
    {
        public uLoginItemBing()
        {
            InitializeComponent();
        }

        public void SetInfo(Brush left, string text, bool isBinding)
        {
            this.gridLeft.Background = left;
            this.tb.Text = text;
            this.IsBinding = isBinding;

            // The status text is read only here, so later changes to IsBinding or the language
            // show only after SetInfo runs again.
            this.tbStatus.Text = this.IsBinding ? CState.clan.GetLanFromEnum(EMulLanguage.txtBindingDone) :
                CState.clan.GetLanFromEnum(EMulLanguage.txtBindingNone);
        }

        public bool IsBinding { get; set; }
    }
}
