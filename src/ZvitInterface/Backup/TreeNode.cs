using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ZvitInterface.Backup
{
    /// <summary>
    /// A node of a backup table tree: a table (none at the root) and the tables that refer to it.
    /// Trees are stored as XML (see BackTree):
    ///   &lt;tree&gt;&lt;table name="ORG" key="CODE" gen="GEN_ORG_ID"&gt;
    ///     &lt;table name="ORGADR" key="CODE" gen="GEN_ORGADR_ID"&gt;&lt;ref table="ORG" field="CODE" src="ORG"/&gt;&lt;/table&gt;
    ///   &lt;/table&gt;&lt;/tree&gt;
    /// table attributes: name, sname (default name), key, gen, fullbak, onlynew, portion ("1" = set),
    /// onlynewkeys (comma list), search (AllRows or SequenceNull); ref attributes: table,
    /// stable (default table), field (its key), src (this table's column), cycle ("1" = set).
    /// </summary>
    public class TreeNode
    {
        public Table BackTable { get; set; }

        public List<TreeNode> Nodes { get; } = new List<TreeNode>();

        protected void Load(byte[] data)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(new MemoryStream(data));
            LoadChildren(this, doc.DocumentElement);
        }

        private static void LoadChildren(TreeNode node, XmlElement element)
        {
            foreach (XmlElement child in element.SelectNodes("table"))
            {
                TreeNode sub = new TreeNode() { BackTable = ReadTable(child) };
                node.Nodes.Add(sub);
                LoadChildren(sub, child);
            }
        }

        private static Table ReadTable(XmlElement el)
        {
            Table table = new Table()
            {
                Name = el.GetAttribute("name"),
                SName = el.HasAttribute("sname") ? el.GetAttribute("sname") : el.GetAttribute("name"),
                Key = el.HasAttribute("key") ? el.GetAttribute("key") : null,
                Gen = el.HasAttribute("gen") ? el.GetAttribute("gen") : null,
                FullBak = el.GetAttribute("fullbak") == "1",
                OnlyNew = el.GetAttribute("onlynew") == "1",
                Portion = el.GetAttribute("portion") == "1"
            };
            if (el.HasAttribute("onlynewkeys"))
                table.OnlyNewKeys.AddRange(el.GetAttribute("onlynewkeys").Split(','));
            if (el.HasAttribute("search"))
                table.RefsTo.SearchRefType = (TableRefList.ERefType)Enum.Parse(typeof(TableRefList.ERefType), el.GetAttribute("search"));
            foreach (XmlElement r in el.SelectNodes("ref"))
            {
                table.RefsTo.Add(new TableRef()
                {
                    DstTable = r.GetAttribute("table"),
                    SDstTable = r.HasAttribute("stable") ? r.GetAttribute("stable") : r.GetAttribute("table"),
                    DstField = r.GetAttribute("field"),
                    SrcField = r.GetAttribute("src"),
                    IsCycleRef = r.GetAttribute("cycle") == "1"
                });
            }
            return table;
        }
    }
}
