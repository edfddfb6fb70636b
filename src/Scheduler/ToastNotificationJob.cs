/*
 * Shows a Windows toast when the Quartz scheduler runs this job, built from the job data map
 * entries "content", "begin_time" and "end_time". When both times are present it uses a three-line
 * image-and-text template: the content, then a localized start label and time, then an end label
 * and time. Otherwise it uses a one-line template with the content only. In both cases the image
 * source is set to a logo file resolved from the working directory. The toast is shown through a
 * notifier whose application id is read from the "ExeName" application resource.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using LorroRix.Common;
using Quartz;
using LorroRix.Utils;

namespace LorroRix.Scheduler {
    /// <summary>
    ///     Toast通知
    /// </summary>
    public class ToastNotificationJob : IJob {
        /// <summary>
        ///     执行作业
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public Task Execute(IJobExecutionContext context) {
            var dataMap = context.JobDetail.JobDataMap;
            var content = dataMap.GetString("content");
            var begin = dataMap.GetString("begin_time");
            var end = dataMap.GetString("end_time");

            var templateContent = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText01);
            // Both times are needed for the three-line layout. If either key is missing or empty,
            // the toast carries only the content, in the single text element of the
            // ToastImageAndText01 template.
            if (string.IsNullOrEmpty(begin) || string.IsNullOrEmpty(end)) {
                templateContent = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText01);
                var toastTextElements = templateContent.GetElementsByTagName("text");
                // 通知内容
                toastTextElements[0].AppendChild(templateContent.CreateTextNode(content));
            } else {
                templateContent = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText04);
                var toastTextElements = templateContent.GetElementsByTagName("text");
                toastTextElements[0].AppendChild(templateContent.CreateTextNode(content));
                // Convert.ToDateTime throws FormatException on text it cannot parse, and nothing
                // here catches it, so the job ends before any toast is shown.
                var dtBegin = Convert.ToDateTime(begin);
                var dtEnd = Convert.ToDateTime(end);
                var beginStr = CState.sysLanguage ? "开始：" : "Start：";
                var endStr = CState.sysLanguage ? "结束：" : "End：";
                // 开始时间
                toastTextElements[1].AppendChild(
                    templateContent.CreateTextNode(beginStr + dtBegin.ToString("HH:mm MM-dd")));
                // 结束时间
                toastTextElements[2].AppendChild(
                    templateContent.CreateTextNode(endStr + dtEnd.ToString("HH:mm MM-dd")));
            }

            // App Logo 图像
            var toastImageAttributes = templateContent.GetElementsByTagName("image");
            // AppLogoImage
            foreach (IXmlNode node in toastImageAttributes[0].Attributes) {
                var attribute = (XmlAttribute)node;
                if (attribute.Name == "src") {
                    // Path.GetFullPath resolves the relative path against the process's current
                    // directory, and the toast receives it as an absolute file URI.
                    attribute.Value = new Uri(Path.GetFullPath("Static/Nlogo.png")).AbsoluteUri;
                }
            }

            var notification = new ToastNotification(templateContent);
            ToastNotificationManager.CreateToastNotifier(ResourceUtils.GetResource("ExeName")).Show(notification);
            return Task.CompletedTask;
        }
    }
}
