using System;
using System.Net;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    /// ProxyHelper provides a simple interface into the network proxy servers. Note currently has no authentication support.
    /// </summary>
    public static class ProxyHelper
    {
        /// <summary>
        /// Returns an HTTP proxy required for the given URL
        /// </summary>
        /// <param name="url">A URL to determine the correct proxy requirement for.</param>
        /// <returns>A web proxy object for the caller to use.</returns>
        public static IWebProxy DetermineProxy(string url)
        {
            Uri uri = new Uri(url);
            IWebProxy proxy = WebRequest.GetSystemWebProxy();

            // The proxy can be null; then null is returned and the request goes direct.
            bool? isBypassed = proxy?.IsBypassed(uri);
            if (isBypassed.HasValue && !isBypassed.Value)
            {
                // The system proxy's address for this URI is pinned into a plain WebProxy; when
                // the host is bypassed the system proxy is returned as it stands.
                WebProxy webProxy = new WebProxy(proxy.GetProxy(uri));
                ThisAddIn.Log.Info($"Host [{uri?.Host}] is configured to run through a proxy at [{webProxy?.Address?.Host}]");

                return webProxy;
            }

            return proxy;
        }
    }
}
