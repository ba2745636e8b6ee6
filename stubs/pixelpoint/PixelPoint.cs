// Stand-in for the POS application's COM interface (pixelpoint), which is not on these machines.
// It answers from the request it is given and from this machine; it is not the real interface.
using System;
using System.Threading;
using System.Xml;

namespace pixelpoint
{
    public class PixPosTransClass
    {
        /// <summary>
        /// Name of the environment variable holding a wait in milliseconds before answering; only
        /// a test sets it, to let a request time out.
        /// </summary>
        public const string DelayVariable = "PIXELPOINT_STUB_DELAY_MS";

        /// <summary>
        /// Loads the request as XML (text that is not XML throws) and answers a reply that carries
        /// the request's root name and RequestType.
        /// </summary>
        public string ProcessRequest(string request)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(request);

            int delay;
            if (int.TryParse(Environment.GetEnvironmentVariable(DelayVariable), out delay))
            {
                Thread.Sleep(delay);
            }

            XmlNode requestType = document.DocumentElement.SelectSingleNode("RequestType");
            return "<Response><Request>" + document.DocumentElement.Name + "</Request><RequestType>"
                + (requestType == null ? "" : requestType.InnerText) + "</RequestType></Response>";
        }
    }

    public class PixelPOSXClass
    {
        /// <summary>
        /// Answers a line built from this machine: its name and operating system.
        /// </summary>
        public string GetSystemInfo()
        {
            return "Machine: " + Environment.MachineName + "; OS: " + Environment.OSVersion;
        }
    }
}
