using System.Windows;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// The add form for a new CalDav or Exchange calendar with the provider chosen on the
    /// calendar-accounts page: CalendarFormView without a calendar, showing only that provider's
    /// guide. type 1 = CalDav (div 1 DingTalk, 2 Feishu/Lark, 3 other CalDav server);
    /// type 2 = Exchange (div 1 WeCom, 2 other Exchange server). A generic div keeps every guide.
    /// </summary>
    public class CalendarAddFormView : CalendarFormView
    {
        public CalendarAddFormView(int type, int div) : base(type, null)
        {
            if (type == 1 && div == 1)
            {
                this.b2.Visibility = Visibility.Collapsed;
            }
            else if (type == 1 && div == 2)
            {
                this.b1.Visibility = Visibility.Collapsed;
            }
            else if (type == 2 && div == 1)
            {
                this.b4.Visibility = Visibility.Collapsed;
                this.b5.Visibility = Visibility.Collapsed;
            }
        }
    }
}
