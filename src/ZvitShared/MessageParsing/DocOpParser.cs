using System.IO;
using System.Xml;

namespace ZvitShared.MessageParsing
{
    /// <summary>
    /// Reads a document operation block (a journal entry's data). The block is a UTF-8 XML document:
    /// <code>
    /// &lt;OPBLOCK FILENAME="..." PROTOPATH="..."&gt;
    ///   &lt;TEXT&gt;message or receipt text&lt;/TEXT&gt;
    ///   &lt;SIGNER TITLE="..." DRFO="..." NAME="..."/&gt; ...
    /// &lt;/OPBLOCK&gt;
    /// </code>
    /// Missing attributes and elements read as null. The isErp flag is accepted for ERP journals,
    /// whose blocks have the same layout.
    /// </summary>
    public static class DocOpParser
    {
        /// <summary>The block's text.</summary>
        public static string ParseOpBlock(byte[] block)
        {
            return Load(block).DocumentElement.SelectSingleNode("TEXT")?.InnerText;
        }

        /// <summary>The block's signers.</summary>
        public static void ParseOpBlock(byte[] block, bool isErp, out MessageParsingData.OpInfo opInfo)
        {
            opInfo = new MessageParsingData.OpInfo();
            foreach (XmlElement signer in Load(block).DocumentElement.SelectNodes("SIGNER"))
            {
                opInfo.Signers.Add(new MessageParsingData.OpSigner
                {
                    Title = signer.GetAttribute("TITLE"),
                    DRFO = signer.GetAttribute("DRFO"),
                    Name = signer.GetAttribute("NAME")
                });
            }
        }

        /// <summary>The file name and the protocol (receipt) path the block names.</summary>
        public static void ParseOpBlock(byte[] block, bool isErp, ref string fileName, ref string protoPath)
        {
            XmlElement root = Load(block).DocumentElement;
            fileName = root.GetAttributeNode("FILENAME")?.Value;
            protoPath = root.GetAttributeNode("PROTOPATH")?.Value;
        }

        private static XmlDocument Load(byte[] block)
        {
            XmlDocument doc = new XmlDocument();
            using (MemoryStream ms = new MemoryStream(block))
            {
                doc.Load(ms);
            }
            return doc;
        }
    }
}
