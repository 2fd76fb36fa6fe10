using System;
using System.IO;
using System.Xml;

namespace DMF.Config
{
    /// <summary>The client's local configuration files.</summary>
    public static class ZvitConfig
    {
        /// <summary>The client configuration file beside the program (settings as setting[@name]/value).</summary>
        public static XmlDocument GetEzvitClientConfig()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ezvit.client.config"));
            return doc;
        }
    }
}
