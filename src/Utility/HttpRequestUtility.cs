/*
 * Sends single authenticated HTTP requests through HttpWebRequest, optionally binding the local
 * socket to the address held in IPEndPoint, and also offers an MD5 hex helper. Set UserName,
 * Password and IPEndPoint before calling GetStatusCode or Request, because each request reads them
 * when it is built.
 */
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace SXController.Utility
{
    class HttpRequestUtility
    {
        /// <summary>
        /// HttpWebRequest.Timeout is in milliseconds, so each request waits up to 3 seconds for a
        /// response.
        /// </summary>
        private readonly int REQUEST_TIMEOUT = 3000;
        private readonly int RETRY_COUNT = 10;

        public string UserName
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }

        public string IPEndPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the response status. GetResponse throws WebException on a timeout or an error
        /// status, so those cases reach the caller as exceptions rather than as return values.
        /// </summary>
        public HttpStatusCode GetStatusCode(string url , string method)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if(!string.IsNullOrEmpty(IPEndPoint))
            {
                request.ServicePoint.BindIPEndPointDelegate = BindIPEndPoint;
            }
            request.Timeout = REQUEST_TIMEOUT;
            request.Method = method;
            request.Credentials = new NetworkCredential(UserName, Password);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode;
            }
        }

        public string Request(string url , string method)
        {
            string result = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (!string.IsNullOrEmpty(IPEndPoint))
            {
                request.ServicePoint.BindIPEndPointDelegate = BindIPEndPoint;
            }
            request.Timeout = REQUEST_TIMEOUT;
            request.Method = method;
            request.Credentials = new NetworkCredential(UserName, Password);
            // Reads the response body as UTF-8 whatever charset the response declares.
            Encoding encoding = Encoding.GetEncoding("UTF-8");
            using (WebResponse response = request.GetResponse())
            {
                using (Stream resStream = response.GetResponseStream())
                {
                    using (StreamReader resSr = new StreamReader(resStream, encoding))
                    {
                        result = resSr.ReadToEnd();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called by the ServicePoint when it opens a connection. It returns the configured local
        /// address with port 0, so the system picks the port, and returns null once retryCount
        /// reaches 10. IPAddress.Parse throws FormatException for text that is not an IP address.
        /// </summary>
        private IPEndPoint BindIPEndPoint(ServicePoint sp , IPEndPoint ep , int retryCount)
        {
            if(retryCount >= RETRY_COUNT)
            {
                return null;
            }
            return new IPEndPoint(IPAddress.Parse(IPEndPoint) , 0);
        }

        /// <summary>
        /// Returns the 16-byte hash of the UTF-8 bytes as 32 lowercase hex characters.
        /// </summary>
        public static string MD5(string val)
        {
            byte[] originalBytes = Encoding.UTF8.GetBytes(val);
            MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
            byte[] encodedBytes = hashProvider.ComputeHash(originalBytes);
            hashProvider.Clear();

            StringBuilder result = new StringBuilder();
            foreach (byte b in encodedBytes)
            {
                result.Append(b.ToString("x2"));
            }
            return result.ToString();
        }
    }
}
