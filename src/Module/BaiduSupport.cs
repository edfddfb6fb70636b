/*
 * Reads a bd_vid from the clipboard and reports activation, registration, page-visit and payment
 * conversions for it to Baidu's conversion-upload endpoint. getBaiduVid pulls the vid out of a
 * copied link, and its result can feed the report methods, which ignore empty vids. Each report
 * method fixes a conversion type and passes it to reportData, which builds one ModelBaiduReport
 * entry, serializes it with Json.NET and POSTs it synchronously; only reportPay adds an amount.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Web;
using LorroRix.Model;

namespace LorroRix.Module
{
    public class BaiduSupport
    {
        private static string promotion_url = "https://www.notes-app.example";
        private static string report_url = "https://ocpc.baidu.com/ocpcapi/api/uploadConvertData";
        private static string baidu_token = "YOUR_BAIDU_OCPC_TOKEN";
        private TimeSpan duration = TimeSpan.FromMinutes(5);
        private TimeSpan elapsedTime = TimeSpan.Zero;
        private DispatcherTimer timer;

        /// <summary>
        /// Returns the first non-empty bd_vid query value found in a text, RTF or string clipboard
        /// format, or an empty string if none is found. The WPF Clipboard needs an STA thread, so
        /// call this from the UI thread.
        /// </summary>
        public static string getBaiduVid()
        {
            IDataObject clipboard = Clipboard.GetDataObject();
            if (clipboard != null)
            {
                foreach (string format in clipboard.GetFormats())
                {
                    if (DataFormats.Text.Equals(format) || DataFormats.Rtf.Equals(format) || DataFormats.StringFormat.Equals(format))
                    {
                        string textResult = clipboard.GetData(format).ToString();
                        // Contains is only a quick filter; the whole text must still parse as one
                        // absolute URI, so a link with surrounding words makes the Uri constructor
                        // throw and the loop moves on.
                        if (textResult.Contains("bd_vid="))
                        {
                            try
                            {
                                Uri uriToTest = new Uri(textResult);
                                // A copied link ending in "?a=1&bd_vid=xyz" yields "xyz"; an empty
                                // bd_vid value makes the loop try the next format.
                                string bgBdVid = HttpUtility.ParseQueryString(uriToTest.Query)["bd_vid"];
                                if (string.IsNullOrEmpty(bgBdVid))
                                {
                                    continue;
                                }
                                return bgBdVid;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            // Empty rather than null; the report methods treat both the same through
            // IsNullOrEmpty.
            return string.Empty;
        }

        /// <summary>
        /// 激活转化报送
        /// </summary>
        /// <param name="bdVid"></param>
        public static void reportActive(string bdVid)
        {
            if (string.IsNullOrEmpty(bdVid))
            {
                return;
            }
            reportData(bdVid, "4");
        }

        /// <summary>
        /// 注册转化报送
        /// </summary>
        /// <param name="bdVid"></param>
        public static void reportRegister(string bdVid)
        {
            if (string.IsNullOrEmpty(bdVid))
            {
                return;
            }
            reportData(bdVid, "25");
        }

        /// <summary>
        /// 页面访问转化报送
        /// </summary>
        /// <param name="bdVid"></param>
        public static void reportPage(string bdVid)
        {
            if (string.IsNullOrEmpty(bdVid))
            {
                return;
            }
            reportData(bdVid, "20");
        }

        /// <summary>
        /// 购买转化报送
        /// </summary>
        /// <param name="bdVid"></param>
        public static void reportPay(string bdVid, int amount)
        {
            if (string.IsNullOrEmpty(bdVid))
            {
                return;
            }
            // Only this path sets isPay, so only payment reports carry convertValue, with amount
            // passed through unchanged.
            reportData(bdVid, "26", amount, true);
        }

        /// <summary>
        /// 发送报送数据
        /// </summary>
        /// <param name="bdVid"></param>
        /// <param name="newType">
        /// 激活 4；
        /// 注册 25；
        /// 页面访问 20；
        /// 支付 26；
        /// 以此类推；
        /// 详情参考百度推广接口文档
        /// </param>
        /// <param name="amount">
        /// 金额
        /// </param>
        /// <param name="isPay">
        /// 是否付费
        /// </param>
        private static void reportData(string bdVid, string newType, int amount = 0, bool isPay = false)
        {
            // 百度的参数包
            ModelBaiduReport modelBaiduReport = new ModelBaiduReport()
            {
                token = baidu_token
            };
            // 转换类型数据的合集
            List<ModelConversionType> dataList = new List<ModelConversionType>();
            // For vid xyz the logidUrl is the site root followed by "/?bd_vid=xyz", with the vid
            // appended as given.
            if (isPay)
            {
                // 转化数据
                ModelConversionTypePay data = new ModelConversionTypePay();
                // 转化类型
                data.newType = newType;
                // 分享链接
                data.logidUrl = promotion_url + "/?bd_vid=" + bdVid;
                // 转化金额
                data.convertValue = amount;

                // Declared as the subclass so that convertValue is serialized, since Json.NET
                // writes list items by their runtime type.
                dataList.Add(data);
            } else
            {
                // 转化数据
                ModelConversionType data = new ModelConversionType();
                // 转化类型
                data.newType = newType;
                // 分享链接
                data.logidUrl = promotion_url + "/?bd_vid=" + bdVid;


                dataList.Add(data);
            }

            // 添加关联关系
            modelBaiduReport.conversionTypes = dataList;

            // 序列化
            string json_data = JsonConvert.SerializeObject(modelBaiduReport);

            // 准备http请求
            HttpWebRequest webRequest_loginIn = WebRequest.Create(report_url) as HttpWebRequest;
            if (webRequest_loginIn != null)
            {
                webRequest_loginIn.ContentType = "application/json";
                webRequest_loginIn.Method = "POST";

                // 准备使用UTF8编码
                byte[] postBytes = Encoding.UTF8.GetBytes(json_data);
                // Must be set before GetRequestStream, because HttpWebRequest refuses this change
                // once the request has started.
                webRequest_loginIn.ContentLength = postBytes.Length;

                // Errors are ignored and the response body is never read, so the caller cannot tell
                // whether the report got through.
                try
                {
                    // 添加请求体
                    using (Stream reqStream = webRequest_loginIn.GetRequestStream())
                    {
                        reqStream.Write(postBytes, 0, postBytes.Length);
                        reqStream.Close();
                        reqStream.Dispose();
                    }
                    // The request is sent only when the response is asked for.
                    webRequest_loginIn.GetResponse().Dispose();
                }
                catch
                {
                    // Ignore
                }
                finally
                {
                    // Runs in every case and releases the connection, even when the write or the
                    // response threw.
                    webRequest_loginIn.Abort();
                }
            }
        }
    }
}
