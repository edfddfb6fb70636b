/*
 * Synchronous HTTP helpers built on HttpWebRequest that return the response body as a UTF-8
 * string, or an empty string on failure; HttpGetOk returns only whether the status was 200. Most
 * of them report connectivity through CMethod.RefreshNetworkDisconnected: false after a body is
 * read, and true on a non-200 status, an unreadable stream or an exception. The header variants
 * add authorization, version, language and timestamp headers. Several methods pass the response to
 * GetDiffStamp to track the offset between server and local time. Each request is aborted in
 * finally.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using LorroRix.Common;
using LorroRix.Module;

namespace LorroRix.Helper
{
    /// <summary>
    /// http请求类
    /// </summary>
    class MyHttpHelper
    {
        /// <summary>
        /// http-get请求 不考虑成功失败
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal static string HttpNormalGet(string url)
        {
            // The result stays empty unless a 200 response with a readable stream arrives, so
            // callers cannot tell a failure from an empty body.
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                // For a non-HTTP scheme such as a file URL, the as-cast gives null, nothing is
                // sent and the empty result is returned. An unsupported scheme makes Create throw,
                // which the catch handles.
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    req.Method = "GET";
                    // Timeout bounds the wait for GetResponse and ReadWriteTimeout bounds reading
                    // the body; both are 15 seconds.
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    // GetResponse throws WebException for error statuses such as 404 or 500, so
                    // those reach the catch block. The else branch below only sees other non-200
                    // statuses.
                    HttpWebResponse result2 = req.GetResponse() as HttpWebResponse;
                    if (result2 != null && result2.StatusCode == HttpStatusCode.OK)
                    {
                        Stream responseStream = result2.GetResponseStream();
                        if (responseStream == null || !responseStream.CanRead)
                        {
                            // A 200 response whose stream cannot be read is treated as a lost
                            // connection.
                            CMethod.RefreshNetworkDisconnected(true);
                        }
                        else
                        {
                            StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
                            result = streamReader.ReadToEnd();
                            // Only a fully read body clears the disconnected flag.
                            CMethod.RefreshNetworkDisconnected(false);
                            streamReader.Close();
                            streamReader.Dispose();
                            responseStream.Close();
                            responseStream.Dispose();
                        }
                    }
                    else
                    {
                        CMethod.RefreshNetworkDisconnected(true);
                    }
                    if (result2 != null)
                    {
                        result2.Close();
                        result2.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("MyHttpHelper.HttpNormalGet", e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                // Abort runs on every path, including after an exception, so the request is torn
                // down however the method ends.
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-get请求 判断是否成功
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal static bool HttpGetOk(string url)
        {
            HttpWebRequest req = null;
            try
            {
                // Unlike the other helpers, this one never reads the body and never changes the
                // disconnected flag.
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    req.Method = "GET";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    using (var resp = req.GetResponse() as HttpWebResponse)
                    {
                        // Only status 200 counts as success. HttpWebRequest follows redirects by
                        // default, so a redirect that ends in 200 also succeeds. The using block
                        // disposes the response.
                        return resp != null && resp.StatusCode == HttpStatusCode.OK;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                // Failures, including error statuses thrown as WebException, are logged and
                // reported as false.
                WriteLog.Write("MyHttpHelper.HttpGetOk", e);
                return false;
            }
            finally
            {
                req?.Abort();
            }
        }
        /// <summary>
        /// http-post请求 不考虑成功失败
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal static string HttpNormalPost(string url)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    // The POST carries no request body, so any parameters have to travel in the
                    // URL.
                    req.Method = "POST";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                    // This method does not check whether the stream is readable and does not call
                    // GetDiffStamp, so the server time offset is not refreshed here.
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream stream = response.GetResponseStream();
                        StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                        result = streamReader.ReadToEnd();
                        CMethod.RefreshNetworkDisconnected(false);
                        streamReader.Close();
                        streamReader.Dispose();
                        stream.Close();
                        stream.Dispose();
                    }
                    else
                    {
                        CMethod.RefreshNetworkDisconnected(true);
                    }
                    if (response != null)
                    {
                        response.Close();
                        response.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("MyHttpHelper[HttpGet] " + url, e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-get请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="isProxy"></param>
        /// <returns></returns>
        internal static string HttpGet(string url, bool isProxy = false)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                req = WebRequest.Create(url) as HttpWebRequest;
                // When isProxy is true, Proxy is set to null so the request bypasses any
                // configured proxy and connects directly.
                if (isProxy) req.Proxy = null;
                if (req != null)
                {
                    req.Method = "GET";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream stream = response.GetResponseStream();
                        StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                        result = streamReader.ReadToEnd();
                        // The server time offset is refreshed from the response headers, and only
                        // after a successful read.
                        GetDiffStamp(response);
                        CMethod.RefreshNetworkDisconnected(false);
                        streamReader.Close();
                        streamReader.Dispose();
                        stream.Close();
                        stream.Dispose();
                    }
                    else
                    {
                        CMethod.RefreshNetworkDisconnected(true);
                    }
                    if (response != null)
                    {
                        response.Close();
                        response.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("MyHttpHelper.HttpNormalGet", e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-post请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal static string HttpPost(string url)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    // Same flow as HttpNormalPost, plus a readability check on the stream and a
                    // server-time refresh through GetDiffStamp.
                    req.Method = "POST";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream stream = response.GetResponseStream();
                        if (stream == null || !stream.CanRead)
                        {
                            CMethod.RefreshNetworkDisconnected(true);
                        }
                        else
                        {
                            StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                            result = streamReader.ReadToEnd();
                            GetDiffStamp(response);
                            CMethod.RefreshNetworkDisconnected(false);
                            streamReader.Close();
                            streamReader.Dispose();
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                    else
                    {
                        CMethod.RefreshNetworkDisconnected(true);
                    }
                    if (response != null)
                    {
                        response.Close();
                        response.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("MyHttpHelper[HttpPost] " + url, e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-post请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="jsonParas"></param>
        /// <returns></returns>
        internal static string HttpPostJson(string url, string jsonParas)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                // Sends jsonParas as a UTF-8 JSON body. A null jsonParas makes GetBytes throw,
                // which the catch turns into an empty result and a disconnected flag.
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    req.Method = "POST";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    // ContentLength must be the byte count, not the character count, and must be
                    // set before GetRequestStream is called; for example, the character 中 takes 3
                    // UTF-8 bytes.
                    byte[] bytes = Encoding.UTF8.GetBytes(jsonParas);
                    req.ContentLength = bytes.Length;
                    req.ContentType = "application/json; charset=utf-8";
                    // The whole body is written and the stream closed before GetResponse; the
                    // using block disposes the stream even if Write throws.
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                    // The using block disposes the response on every exit path, including an
                    // exception while reading.
                    using (var response = (HttpWebResponse)req.GetResponse())
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            Stream stream2 = response.GetResponseStream();
                            if (stream2 == null || !stream2.CanRead)
                            {
                                CMethod.RefreshNetworkDisconnected(true);
                            }
                            else
                            {
                                StreamReader streamReader = new StreamReader(stream2, Encoding.UTF8);
                                result = streamReader.ReadToEnd();
                                GetDiffStamp(response);
                                CMethod.RefreshNetworkDisconnected(false);
                                streamReader.Close();
                                streamReader.Dispose();
                                stream2.Close();
                                stream2.Dispose();
                            }
                        }
                        else
                        {
                            CMethod.RefreshNetworkDisconnected(true);
                        }
                        response?.Close();
                        response?.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("MyHttpHelper[HttpPostJson] " + url, e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-post带请求头返回json数据
        /// </summary>
        /// <param name="url">请求url地址</param>
        /// <param name="jsonParas">请求数据</param>
        /// <param name="token">认证token</param>
        /// <param name="timeout">超时时间</param>
        /// <returns></returns>
        internal static string HttpPostJsonAndHeader(string url, string jsonParas, string token, int timeout = 15000)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    // All headers and ContentLength are set before the request stream is opened,
                    // because they cannot change once the request has started.
                    req.ContentType = "application/json";
                    // The local stamp comes from CMethod.GetTimeStamp(DateTime.Now), the same
                    // function GetDiffStamp uses for its side of the comparison.
                    req.Headers.Add("X-Dalsara-Timestamp", CMethod.GetTimeStamp(DateTime.Now).ToString());
                    req.Headers.Add("X-Dalsara-AppVersion", CState.versionAndType);
                    req.Headers.Add("X-Dalsara-Authorization", token);
                    // Language is sent as 0 when CState.sysLanguage is true and as 1 otherwise.
                    req.Headers.Add("X-Dalsara-Language", CState.sysLanguage ? "0" : "1");
                    req.Method = "POST";
                    // The caller's timeout, in milliseconds, bounds both the wait for the response
                    // and reading the body.
                    req.Timeout = timeout;
                    req.ReadWriteTimeout = timeout;
                    // KeepAlive false asks for the connection to be closed after this response
                    // instead of being reused.
                    req.KeepAlive = false;
                    byte[] bytes = Encoding.UTF8.GetBytes(jsonParas);
                    req.ContentLength = bytes.Length;
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                    using (var response = (HttpWebResponse)req.GetResponse())
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            Stream stream2 = response.GetResponseStream();
                            if (stream2 == null || !stream2.CanRead)
                            {
                                CMethod.RefreshNetworkDisconnected(true);
                            }
                            else
                            {
                                StreamReader streamReader = new StreamReader(stream2, Encoding.UTF8);
                                result = streamReader.ReadToEnd();
                                GetDiffStamp(response);
                                CMethod.RefreshNetworkDisconnected(false);
                                streamReader.Close();
                                streamReader.Dispose();
                                stream2.Close();
                                stream2.Dispose();
                            }
                        }
                        else
                        {
                            CMethod.RefreshNetworkDisconnected(true);
                        }
                        response?.Close();
                        response?.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // In this method a failure is only logged, and the disconnected flag keeps its
                // previous value.
                WriteLog.Write("MyHttpHelper[HttpPostJsonAndHeader] " + url, e);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-post带请求头返回压缩数据
        /// </summary>
        /// <param name="url">请求url地址</param>
        /// <param name="jsonParas">请求数据</param>
        /// <param name="token">认证token</param>
        /// <returns></returns>
        internal static string HttpPostJsonAndHeaderByCompress(string url, string jsonParas, string token)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    req.ContentType = "application/json";
                    req.Headers.Add("X-Dalsara-Timestamp", CMethod.GetTimeStamp(DateTime.Now).ToString());
                    req.Headers.Add("X-Dalsara-AppVersion", CState.versionAndType);
                    req.Headers.Add("X-Dalsara-Authorization", token);
                    req.Headers.Add("X-Dalsara-Language", CState.sysLanguage ? "0" : "1");
                    req.Method = "POST";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    // Headers and timeouts match HttpPostJsonAndHeader with the default 15
                    // seconds; only the reading of the response differs.
                    req.KeepAlive = false;
                    byte[] bytes = Encoding.UTF8.GetBytes(jsonParas);
                    req.ContentLength = bytes.Length;
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                    using (var response = (HttpWebResponse)req.GetResponse())
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            Stream stream2 = response.GetResponseStream();
                            if (stream2 == null || !stream2.CanRead)
                            {
                                CMethod.RefreshNetworkDisconnected(true);
                            }
                            else
                            {
                                byte[] compressedBytes;
                                using (var rawStream = new MemoryStream())
                                {
                                    // The whole body is buffered in 4096-byte chunks first, so its
                                    // leading bytes can be inspected before choosing how to decode
                                    // it.
                                    byte[] tmpBuffer = new byte[4096];
                                    int bytesRead;
                                    while ((bytesRead = stream2.Read(tmpBuffer, 0, tmpBuffer.Length)) > 0)
                                        rawStream.Write(tmpBuffer, 0, bytesRead);
                                    compressedBytes = rawStream.ToArray();
                                }
                                // The network stream can be closed early because every byte is
                                // already in compressedBytes.
                                stream2.Close();
                                stream2.Dispose();

                                // 检测 GZip 魔数 1F 8B 再解压，否则直接读取原始字节
                                if (compressedBytes.Length >= 2 && compressedBytes[0] == 0x1F && compressedBytes[1] == 0x8B)
                                {
                                    // Decompression copies through a 1024-byte buffer. A truncated
                                    // or corrupt gzip body throws, and the catch then leaves the
                                    // result empty and sets the disconnected flag.
                                    using (var ms = new MemoryStream(compressedBytes))
                                    using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                                    using (var outMs = new MemoryStream())
                                    {
                                        byte[] tmpBuffer = new byte[1024];
                                        int bytesRead;
                                        while ((bytesRead = gzip.Read(tmpBuffer, 0, tmpBuffer.Length)) > 0)
                                            outMs.Write(tmpBuffer, 0, bytesRead);
                                        result = Encoding.UTF8.GetString(outMs.ToArray());
                                    }
                                }
                                else
                                {
                                    // A body shorter than two bytes, or one without the gzip
                                    // header, is decoded as plain UTF-8; an empty body gives an
                                    // empty string.
                                    result = Encoding.UTF8.GetString(compressedBytes);
                                }

                                // GetDiffStamp is not called here, so this method does not refresh
                                // the server time offset.
                                CMethod.RefreshNetworkDisconnected(false);
                            }
                        }
                        else
                        {
                            CMethod.RefreshNetworkDisconnected(true);
                        }
                        response?.Close();
                        response?.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("MyHttpHelper[HttpPostJsonAndHeaderByCompress] " + url, e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// http-get带请求头返回json数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="jsonParas"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        internal static string HttpGetJsonAndHeader(string url, string jsonParas, string token)
        {
            string result = string.Empty;
            HttpWebRequest req = null;
            try
            {
                req = WebRequest.Create(url) as HttpWebRequest;
                if (req != null)
                {
                    // Sends the same custom headers as the POST variants, but as a request with no
                    // body.
                    req.Headers.Add("X-Dalsara-Timestamp", CMethod.GetTimeStamp(DateTime.Now).ToString());
                    req.Headers.Add("X-Dalsara-AppVersion", CState.versionAndType);
                    req.Headers.Add("X-Dalsara-Authorization", token);
                    req.Headers.Add("X-Dalsara-Language", CState.sysLanguage ? "0" : "1");
                    req.Method = "Get";
                    req.Timeout = 15000;
                    req.ReadWriteTimeout = 15000;
                    req.KeepAlive = false;
                    req.ContentType = "application/json";
                    // Error statuses arrive as a WebException, so the catch handles them and sets
                    // the disconnected flag.
                    HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream stream = response.GetResponseStream();
                        if (stream == null || !stream.CanRead)
                        {
                            CMethod.RefreshNetworkDisconnected(true);
                        }
                        else
                        {
                            StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                            result = streamReader.ReadToEnd();
                            GetDiffStamp(response);
                            CMethod.RefreshNetworkDisconnected(false);
                            streamReader.Close();
                            streamReader.Dispose();
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                    else
                    {
                        CMethod.RefreshNetworkDisconnected(true);
                    }
                    if (response != null)
                    {
                        response.Close();
                        response.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // The log tag includes the URL, so each failure can be traced to its endpoint.
                WriteLog.Write("MyHttpHelper[HttpGetJsonAndHeader] " + url, e);
                CMethod.RefreshNetworkDisconnected(true);
            }
            finally
            {
                req?.Abort();
            }
            return result;
        }
        /// <summary>
        /// 刷新时间差
        /// </summary>
        /// <param name="response"></param>
        private static void GetDiffStamp(HttpWebResponse response)
        {
            // The header name is matched case-sensitively against AllKeys. A missing or
            // non-numeric value leaves the stored offset unchanged.
            if (response.Headers.AllKeys.Contains("X-Dalsara-Timestamp") &&
                long.TryParse(response.Headers["X-Dalsara-Timestamp"], out long ts))
            {
                // The server-minus-local difference goes to AddDiffTimeStamp; for example, a
                // server stamp of 1000 read when the local stamp is 990 passes 10. The local stamp
                // is taken after the body was read, so transfer time lowers the difference.
                CMethod.AddDiffTimeStamp(ts - CMethod.GetTimeStamp(DateTime.Now));
            }
        }
    }
}
