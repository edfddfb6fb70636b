/*
 * A WebClient that applies one timeout, in milliseconds, to every request it creates, and also to
 * stream reads and writes for HTTP requests.
 */
using System;
using System.Net;

namespace LorroRix
{
    /// <summary>
    /// WebClient whose requests time out after the given milliseconds.
    /// </summary>
    public class WebClientEx : WebClient
    {
        private readonly int timeout;

        public WebClientEx(int timeoutMs)
        {
            timeout = timeoutMs;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = timeout;
                HttpWebRequest http = request as HttpWebRequest;
                if (http != null)
                {
                    // Timeout bounds the wait for the response. ReadWriteTimeout bounds each read
                    // or write on the stream, so a stalled transfer also fails.
                    http.ReadWriteTimeout = timeout;
                }
            }
            return request;
        }
    }
}
