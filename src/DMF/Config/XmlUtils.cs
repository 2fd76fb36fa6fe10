using System.IO;
using System.Xml;

namespace DMF.Config
{
    /// <summary>Loading XML documents from files, streams, byte buffers and strings.</summary>
    public static class XmlUtils
    {
        public static XmlDocument Load(Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            return doc;
        }

        public static XmlDocument Load(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                return Load(ms);
            }
        }

        /// <summary>Loads the file by its path (not as a URI, so a backslash in a folder name stays part of it).</summary>
        public static void Load(XmlDocument doc, string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                doc.Load(fs);
            }
        }

        public static void LoadXml(XmlDocument doc, string xml)
        {
            doc.LoadXml(xml);
        }
    }
}
