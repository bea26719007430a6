/*
 * Plain HTTP calls that return the response's text: a form-encoded POST (with a cookie container
 * when one is given), a GET with an optional query string, and a POST through HttpClient.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace OPHelper
{
    internal class HttpHelper
    {
        public static string HttpPost(string url, string postDataStr, CookieContainer cookie)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            if (cookie != null)
            {
                request.CookieContainer = cookie;
            }
            byte[] data = Encoding.UTF8.GetBytes(postDataStr ?? "");
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return ReadResponse(request);
        }

        /// <summary>
        /// Gets url, followed by "?" and getDataStr when getDataStr isn't empty.
        /// </summary>
        public static string HttpGet(string url, string getDataStr)
        {
            var request = (HttpWebRequest)WebRequest.Create(url + (string.IsNullOrEmpty(getDataStr) ? "" : "?" + getDataStr));
            request.Method = "GET";
            return ReadResponse(request);
        }

        /// <summary>
        /// Posts form-encoded data with HttpClient and returns the response's text once it has
        /// arrived.
        /// </summary>
        public static string HttpPostAsync(string url, string postDataStr)
        {
            using (var client = new HttpClient())
            {
                var content = new StringContent(postDataStr ?? "", Encoding.UTF8, "application/x-www-form-urlencoded");
                HttpResponseMessage response = client.PostAsync(url, content).Result;
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        internal static string ReadResponse(WebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
