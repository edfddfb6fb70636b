/*
 * Reports conversion events for a bd_vid to Baidu's conversion-upload endpoint. The three public
 * methods drop empty vids and otherwise pass a fixed conversion type to reportData, which wraps
 * one conversion in a ModelBaiduReport with the class token, serializes it with Json.NET and POSTs
 * it synchronously. All members are static, so no instance is needed, and no result or error
 * reaches the caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using LorroRix.Model;

namespace LorroRix.Module
{
    public class BaiduSubSupport
    {
        /// <summary>
        /// Base of every logidUrl; reportData appends "/?bd_vid=" and the vid to it.
        /// </summary>
        private static string promotion_url = "https://www.notes-app.example/download";
        private static string report_url = "https://ocpc.baidu.com/ocpcapi/api/uploadConvertData";
        private static string baidu_token = "YOUR_BAIDU_OCPC_TOKEN";

        /// <summary>
        /// 激活转化报送
        /// </summary>
        /// <param name="bdVid"></param>
        public static void reportActive(string bdVid)
        {
            // Returning here means an empty or null vid never leads to a network request.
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
            // Both branches build the same logidUrl: for vid abc it is the base address followed
            // by "/?bd_vid=abc".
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

                // The entry is created as the pay subclass so that convertValue appears in the
                // JSON; Json.NET writes each list item by its runtime type even though the list is
                // typed as the base class.
                dataList.Add(data);
            }
            else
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
            // The as cast yields null only if Create returns some other request type, and then
            // nothing is sent and no error is raised.
            if (webRequest_loginIn != null)
            {
                webRequest_loginIn.ContentType = "application/json";
                webRequest_loginIn.Method = "POST";

                // 准备使用UTF8编码
                byte[] postBytes = Encoding.UTF8.GetBytes(json_data);
                // ContentLength has to be set before GetRequestStream is called, because
                // HttpWebRequest rejects that change once the request has started.
                webRequest_loginIn.ContentLength = postBytes.Length;

                // Any exception from connecting, writing or the reply, including an HTTP error
                // status raised as a WebException, is swallowed here.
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
                    // The response body is not read; Abort releases the connection whether or not the
                    // write succeeded.
                    webRequest_loginIn.Abort();
                }
            }
        }
    }
}
