using System.Linq;
using System.Net;
using SyteVia.Common.Client;
using System.Windows.Forms;
namespace SyteVia.Common
{
    /// <summary>
    /// This class provide static methods and members 
    /// to set the proxy settings to be used by the application.
    /// </summary>
    public static class ProxyUtility
    {

        /// <summary>
        /// Sets the proxy based on the specified values.
        /// </summary>
        /// <param name="distributorName">Name of the distributor.</param>
        /// <param name="productName">Name of the product.</param>
        /// <param name="address">The address used to set the proxy.</param>
        /// <param name="port">The port used to set the proxy.</param>
        /// <param name="userName">The username used to access the proxy if any.</param>
        /// <param name="password">The password used to access the proxy if any.</param> 
        /// <returns></returns>
        public static bool SetProxy(string distributorName, string productName, string address, string port, string userName, string password)
        {
            bool isValid = false;
            ProxySettings proxySettings = new ProxySettings(
            distributorName,
            productName,
            address,
            port,
            userName,
            password,
            true);
            // The last constructor argument is true, and the result is whatever the settings
            // overload returns.
            isValid = SetProxy(proxySettings);
            return isValid;
        }
        
        
        /// <summary>
		/// Sets the proxy based on the paramater <paramref name="proxySettings"/>
		/// </summary>
		/// <param name="proxySettings">The proxy settings used to set the proxy.</param>
        /// <returns>True if proxy is properly set based on specified settings, otherwise false.</returns>
        public static bool SetProxy(ProxySettings proxySettings)
        {
            #region Local Variables

            WebProxy myWebProxy;

            HttpWebRequest httpWebReq;

            #endregion

            //Create a new WebProxy instance with the values
            //from the specified proxy settings.
            myWebProxy = new WebProxy(
                string.Format(proxySettings.Address + ":{0}", proxySettings.Port));

            // Credentials are attached only when the settings carry advanced values; otherwise the
            // proxy is contacted anonymously.
            if (proxySettings.HasAdvancedSetting)
            {
                myWebProxy.Credentials = new NetworkCredential(proxySettings.UserName, proxySettings.Password);
            }

            httpWebReq = (HttpWebRequest)WebRequest.Create("http://www.driver-support.example");

            // Without keep-alive the test connection is not pooled and reused by later requests.
            httpWebReq.KeepAlive = false;

            httpWebReq.Method = "GET";

            httpWebReq.Proxy = myWebProxy;

            // The response is only opened and disposed; a failure such as a timeout, refused
            // connection or 407 from the proxy returns false.
            try
            {
                using (HttpWebResponse httpWebRes = httpWebReq.GetResponse() as HttpWebResponse)
                {
                }
            }
            catch (WebException)
            {
                return false;
            }

            // Runs only after the test request returned without throwing, so every later web
            // request in the process goes through this proxy only once it has been reached.
            WebRequest.DefaultWebProxy = myWebProxy;

            return true;
        }

        /// <summary>
        /// Sets the default proxy.
        /// </summary>
        /// <returns></returns>
        public static bool SetDefaultProxy() 
        {
            return SetDefaultProxy(WebRequest.DefaultWebProxy);
        }

        /// <summary>
        /// Sets the default proxy.
        /// </summary>
        /// <param name="iProxy">The i proxy.</param>
        /// <returns></returns>
        public static bool SetDefaultProxy(IWebProxy iProxy) 
        {
            return SetDefaultProxy("", iProxy);
        }
        /// <summary>
        /// Sets the default proxy.
        /// </summary>
        /// <param name="distributorURL">The distributor URL.</param>
        /// <param name="iProxy">The i proxy.</param>
        /// <returns></returns>
        public static bool SetDefaultProxy(string distributorURL, IWebProxy iProxy)
        {
            IWebProxy myWebProxy;

            HttpWebRequest httpWebReq;

            // Null or empty falls back to the same test site that SetProxy uses, so the
            // parameterless overloads check against it.
            if (string.IsNullOrEmpty(distributorURL)) 
            {
                distributorURL = "http://www.driver-support.example";
            }
            // The given proxy is tested and set; without one, a WebProxy built without an address
            // sends requests directly, so direct access is tested and set.
            myWebProxy = iProxy ?? new WebProxy();

            httpWebReq = (HttpWebRequest)WebRequest.Create(
                distributorURL);

            httpWebReq.KeepAlive = false;

            httpWebReq.Method = "GET";

            httpWebReq.Proxy = myWebProxy;

            // As in SetProxy, a failed request returns false before the default proxy is replaced.
            try
            {
                using (HttpWebResponse httpWebRes = httpWebReq.GetResponse() as HttpWebResponse)
                {
                }
            }
            catch (WebException)
            {
                return false;
            }

            WebRequest.DefaultWebProxy = myWebProxy;

            return true;
        }

    }
}
