// Stands in for the SOAP proxies of the SoftwareKey licence server (XmlActivationService, XmlLicenseFileService).
using System;
using System.Net;

namespace com.softwarekey.Client.WebService.XmlActivationService
{
    /// <summary>
    /// Address of the licence server's activation service. No call is ever made through it.
    /// </summary>
    public class XmlActivationService : IDisposable
    {
        public string Url { get; set; }

        public IWebProxy Proxy { get; set; }

        public void Dispose()
        {
        }
    }
}

namespace com.softwarekey.Client.WebService.XmlLicenseFileService
{
    /// <summary>
    /// Address of the licence server's licence file service. No call is ever made through it.
    /// </summary>
    public class XmlLicenseFileService : IDisposable
    {
        public string Url { get; set; }

        public IWebProxy Proxy { get; set; }

        public void Dispose()
        {
        }
    }
}
