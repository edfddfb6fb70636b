/*
 * Shows the notices in CState.appData.noticeList one page at a time. On load it shows the first
 * notice, or an empty-state message when there are none. The previous and next handlers move
 * pageIndex and show or hide the arrows. DisplayNotice fills the title, content, image, button and
 * time from the Chinese or English fields, depending on CState.sysLanguage. Each notice shown is
 * marked as read, and once no notice is unread the window's alert is removed. The action button
 * opens the notice's URL only when it is an absolute http or https link.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View.Controls;
/// <summary>
/// 消息
/// </summary>
public partial class AppNoticeView : Base.BaseControl
{
    /// <summary>
    /// Zero-based position in noticeList; the page label shows pageIndex + 1.
    /// </summary>
    private int pageIndex;
    /// <summary>
    /// Notice currently shown, read by the action button handler; it stays null while the list is
    /// empty.
    /// </summary>
    private ModelNotice nowNotice;
    //事件执行中
    private bool IsEvent = false;
    
    public AppNoticeView()
    {
        InitializeComponent();
        GdIcon.Background = GlobalGdiResources.GetBrush("icon_notice");
        TbPubTimeText.Text = ResourceUtils.GetResource("NoticePubTimeText");

    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        //获取最新一条推送消息
        if (CState.appData.noticeList == null || CState.appData.noticeList.Count == 0)
        {
            // In the empty case both arrows are collapsed, so the paging handlers cannot be
            // clicked with no list to index into.
            GdPrev.Visibility = Visibility.Collapsed;
            TbNoticeTitle.Text = ResourceUtils.GetResource("HaveNoNoticeMsg");//暂无消息
            TbNoticeBtn.Visibility = Visibility.Hidden;
            GdNoticeBody.Visibility = Visibility.Hidden;
            GdFooter.Visibility = Visibility.Hidden;
            GdNext.Visibility = Visibility.Collapsed;
            return;
        }
        pageIndex = 0;
        GdFooter.Visibility = Visibility.Visible;
        GdPrev.Visibility = Visibility.Collapsed;
        // With 3 notices, 3 > 0 + 1 is true, so the next arrow shows; with 1 notice it stays
        // collapsed.
        if (CState.appData.noticeList.Count > pageIndex + 1)
        {
            GdNext.Visibility = Visibility.Visible;
        }
        else
        {
            GdNext.Visibility = Visibility.Collapsed;
        }
        DisplayNotice(CState.appData.noticeList[pageIndex]);
        TbNowPage.Text = (pageIndex + 1).ToString();
        TbTotalPage.Text = CState.appData.noticeList.Count.ToString();
    }

    /// <summary>
    /// 显示Notice
    /// </summary>
    /// <param name="notice"></param>
    private void DisplayNotice(ModelNotice notice)
    {
        nowNotice = notice;
        // When true the Cn fields are used, otherwise the En fields; both branches fill the same
        // controls in the same order.
        if (CState.sysLanguage)
        {
            //中文
            if (!string.IsNullOrEmpty(notice.titleCn))
            {
                TbNoticeTitle.Text = notice.titleCn;
            }
            else
            {
                TbNoticeTitle.Text = string.Empty;
            }
            // The button needs both a label and a url; Hidden keeps its layout space, unlike
            // Collapsed.
            if (!string.IsNullOrEmpty(notice.btnCn) && !string.IsNullOrEmpty(notice.url))
            {
                TbNoticeBtn.Visibility = Visibility.Visible;
                TbNoticeBtn.Text = notice.btnCn;
            }
            else
            {
                TbNoticeBtn.Visibility = Visibility.Hidden;
            }
            if (!string.IsNullOrEmpty(notice.imageCn))
            {
                NoticeImage.Visibility = Visibility.Visible;
                // The image string must be an absolute URI, since the single-argument Uri
                // constructor throws on relative or malformed strings.
                NoticeImage.Source = new BitmapImage(new Uri(notice.imageCn));
            }
            else
            {
                NoticeImage.Visibility = Visibility.Hidden;
            }
            if (!string.IsNullOrEmpty(notice.contentCn))
            {
                TbNoticeContent.Text = notice.contentCn;
            }
            else
            {
                TbNoticeContent.Text = string.Empty;
            }
            TbPubTime.Text = notice.createTime;
            // Every notice displayed, including one reached by paging, is recorded as read.
            UpdateLocalNoticeStatus(notice.id);

        }
        else
        {
            //英文
            if (!string.IsNullOrEmpty(notice.titleEn))
            {
                TbNoticeTitle.Text = notice.titleEn;
            }
            else
            {
                TbNoticeTitle.Text = string.Empty;
            }
            if (!string.IsNullOrEmpty(notice.btnEn) && !string.IsNullOrEmpty(notice.url))
            {
                TbNoticeBtn.Visibility = Visibility.Visible;
                TbNoticeBtn.Text = notice.btnEn;
            }
            else
            {
                TbNoticeBtn.Visibility = Visibility.Hidden;
            }
            if (!string.IsNullOrEmpty(notice.imageEn))
            {
                NoticeImage.Visibility = Visibility.Visible;
                NoticeImage.Source = new BitmapImage(new Uri(notice.imageEn));
            }
            else
            {
                NoticeImage.Visibility = Visibility.Hidden;
            }
            if (!string.IsNullOrEmpty(notice.contentEn))
            {
                TbNoticeContent.Text = notice.contentEn;
            }
            else
            {
                TbNoticeContent.Text = string.Empty;
            }
            TbPubTime.Text = notice.createTime;
            UpdateLocalNoticeStatus(notice.id);
        }
    }
    /// <summary>
    /// 刷新本地推送阅读状态
    /// </summary>
    /// <param name="noticeId"></param>
    private void UpdateLocalNoticeStatus(long noticeId)
    {
        // Records this id as read in appNoticeData before checking whether any unread notices
        // remain.
        CState.appData.appNoticeData.UpdateNotice(noticeId);
        // The unread scan runs only while the flag is set; clearing it below stops later displays
        // from rescanning.
        if (CState.hasUnReadNotice)
        {
            //校验是否所有推送消息都已读
            if (!CState.appData.appNoticeData.IsExistUnReadNotice(CState.appData.noticeList))
            {
                CState.windowControl.RemoveWinViewNoticeAlert();
                CState.hasUnReadNotice = false;
            }
        }
    }

    /// <summary>
    /// 小贴士-操作按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void NoticeBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Does nothing when no notice is shown, the url does not parse as absolute, or its scheme
        // is not http or https.
        if (nowNotice == null
            || !Uri.TryCreate(nowNotice.url, UriKind.Absolute, out Uri link)
            || (link.Scheme != Uri.UriSchemeHttp && link.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }
        // UseShellExecute hands the URL to the shell, which opens it in the default browser.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link.AbsoluteUri) { UseShellExecute = true });
    }
    /// <summary>
    /// 上一个推送消息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PrevNotice_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Drops a click that arrives while a previous paging step is still running.
        if (IsEvent)
        {
            return;
        }
        IsEvent = true;
        pageIndex--;
        // Going from index 1 to 0 of 3 notices collapses the previous arrow, and 3 > 1 keeps the
        // next arrow visible.
        if (pageIndex == 0)
        {
            GdPrev.Visibility = Visibility.Collapsed;
        }
        else
        {
            GdPrev.Visibility = Visibility.Visible;
        }
        if (CState.appData.noticeList.Count > pageIndex + 1)
        {
            GdNext.Visibility = Visibility.Visible;
        }
        else
        {
            GdNext.Visibility = Visibility.Collapsed;
        }
        // Guards the list lookup so a negative index is never used.
        if (pageIndex >= 0)
        {
            DisplayNotice(CState.appData.noticeList[pageIndex]);
            TbNowPage.Text = (pageIndex + 1).ToString();
        }
        IsEvent = false;
    }
    /// <summary>
    /// 下一个推送消息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void NextNotice_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (IsEvent)
        {
            return;
        }
        IsEvent = true;
        pageIndex++;
        GdPrev.Visibility = Visibility.Visible;
        // With 3 notices, moving from index 1 to 2 gives 3 > 3 as false, so the next arrow
        // collapses on the last page.
        if (CState.appData.noticeList.Count > pageIndex + 1)
        {
            GdNext.Visibility = Visibility.Visible;
        }
        else
        {
            GdNext.Visibility = Visibility.Collapsed;
        }
        // Bounds check so the index is never read past the end of the list.
        if (CState.appData.noticeList.Count > pageIndex)
        {
            DisplayNotice(CState.appData.noticeList[pageIndex]);
            TbNowPage.Text = (pageIndex + 1).ToString();
        }
        IsEvent = false;
    }
}
