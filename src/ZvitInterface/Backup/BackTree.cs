/*
 * Holds the backup table tree as XML text. GetCfgData encodes the built-in tree as UTF-8 bytes,
 * and the constructor hands a byte buffer, either those bytes or the tree read from a backup, to
 * the inherited Load. Nesting in the XML gives each table's parent, and each ref element names the
 * parent table, its key field and the column in this table that holds that key.
 */
using System.Text;

namespace ZvitInterface.Backup
{
    /// <summary>
    /// The table tree of a firm backup (ZBK/ZBF), parsed from its XML (layout in TreeNode).
    /// GetCfgData gives the tree of this program version: the tables a backup holds, each under
    /// the table it refers to, so parents are restored before and cleared after their children.
    /// The payroll tables (HBDEPART, ZRP*) are whole-table (fullbak): a full backup restores them
    /// (ZRP* in its second pass), a firm backup carries them in its payroll part (PayBackTree).
    /// </summary>
    public class BackTree : TreeNode
    {
        /// <summary>
        /// Attribute values use single quotes because a double quote inside a verbatim string would
        /// have to be doubled; XML accepts either. Example: PHYSPERSONS has a ref with table='ORG'
        /// field='CODE' src='IDORG', so its IDORG column holds ORG.CODE, and PHYSPERSONSEXP points
        /// at PHYSPERSONS.CODE through PERSCODE. Most gen values follow the GEN_&lt;table&gt;_ID
        /// pattern, but CARD's is G_CARDCODEGEN0, so it must be read from the attribute. CARDVALUE
        /// has no key or gen, only its ref; LOGSEVENT alone has portion='1', and REPCODE alone has
        /// onlynew, with onlynewkeys IDCLASSIF,NUM. A new table goes under the element that its ref
        /// names.
        /// </summary>
        private const string CfgXml =
@"<tree>
  <table name='CLASSIF' key='CODE' gen='GEN_CLASSIF_ID' fullbak='1'/>
  <table name='REPCODE' key='CODE' gen='GEN_REPCODE_ID' onlynew='1' onlynewkeys='IDCLASSIF,NUM'/>
  <table name='HBDEPART' key='CODE' gen='GEN_HBDEPART_ID' fullbak='1'/>
  <table name='ORG' key='CODE' gen='GEN_ORG_ID'>
    <table name='ORGADR' key='CODE' gen='GEN_ORGADR_ID'><ref table='ORG' field='CODE' src='ORG'/>
      <table name='ORGADRTEL' key='CODE' gen='GEN_ORGADRTEL_ID'><ref table='ORGADR' field='CODE' src='ORGADR'/></table>
    </table>
    <table name='ORGFND' key='CODE' gen='GEN_ORGFND_ID'><ref table='ORG' field='CODE' src='ORG'/></table>
    <table name='ORGBNK' key='CODE' gen='GEN_ORGBNK_ID'><ref table='ORG' field='CODE' src='ORG'/></table>
    <table name='PHYSPERSONS' key='CODE' gen='GEN_PHYSPERSONS_ID'><ref table='ORG' field='CODE' src='IDORG'/>
      <table name='PHYSPERSONSEXP' key='CODE' gen='GEN_PHYSPERSONSEXP_ID'><ref table='PHYSPERSONS' field='CODE' src='PERSCODE'/></table>
    </table>
    <table name='HBPARTNERGRP' key='CODE' gen='GEN_HBPARTNERGRP_ID'><ref table='ORG' field='CODE' src='IDORG'/>
      <table name='HBPARTNER' key='CODE' gen='GEN_HBPARTNER_ID'><ref table='HBPARTNERGRP' field='CODE' src='IDPARTNERGRP'/>
        <table name='HBPARTNERADR' key='CODE' gen='GEN_HBPARTNERADR_ID'><ref table='HBPARTNER' field='CODE' src='IDPARTNER'/>
          <table name='HBPARTNERADRTEL' key='CODE' gen='GEN_HBPARTNERADRTEL_ID'><ref table='HBPARTNERADR' field='CODE' src='PARTNERADR'/></table>
        </table>
        <table name='HBPARTNERBNK' key='CODE' gen='GEN_HBPARTNERBNK_ID'><ref table='HBPARTNER' field='CODE' src='IDPARTNER'/></table>
        <table name='HBPARTNERHISTORY' key='CODE' gen='GEN_HBPARTNERHISTORY_ID'><ref table='HBPARTNER' field='CODE' src='IDPARTNER'/></table>
      </table>
    </table>
    <table name='CERTIF' key='CODE' gen='GEN_CERTIF_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
    <table name='MAILSERVERS' key='CODE' gen='GEN_MAILSERVERS_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
    <table name='ADDRBOOK' key='CODE' gen='GEN_ADDRBOOK_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
    <table name='LOGSEVENT' key='CODE' gen='GEN_LOGSEVENT_ID' portion='1'><ref table='ORG' field='CODE' src='IDORG'/></table>
    <table name='GOVQRY' key='CODE' gen='GEN_GOVQRY_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
    <table name='CARD' key='CODE' gen='G_CARDCODEGEN0'><ref table='ORG' field='CODE' src='ORGCODE'/>
      <table name='CARDVALUE'><ref table='CARD' field='CODE' src='CARDCODE'/></table>
      <table name='CARDJOURNALOPER' key='CODE' gen='GEN_CARDJOURNALOPER_ID'><ref table='CARD' field='CODE' src='CARDCODE'/></table>
      <table name='DOCSIGN' key='CODE' gen='GEN_DOCSIGN_ID'><ref table='CARD' field='CODE' src='CARDCODE'/></table>
      <table name='FJ1201501_TAB1' key='CODE' gen='GEN_FJ1201501_TAB1_ID'><ref table='CARD' field='CODE' src='CARDCODE'/></table>
      <table name='FJ1201501_TAB2' key='CODE' gen='GEN_FJ1201501_TAB2_ID'><ref table='CARD' field='CODE' src='CARDCODE'/></table>
    </table>
  </table>
  <table name='ZRPVO' key='CODE' gen='GEN_ZRPVO_ID' fullbak='1'/>
  <table name='ZRPHBSPSOST' key='CODE' gen='GEN_ZRPHBSPSOST_ID' fullbak='1'/>
  <table name='ZRPREPCFG' key='CODE' gen='GEN_ZRPREPCFG_ID' fullbak='1'/>
  <table name='ZRPBOARD' key='CODE' gen='GEN_ZRPBOARD_ID' fullbak='1'/>
  <table name='ZRPCALCVO' key='CODE' gen='GEN_ZRPCALCVO_ID' fullbak='1'/>
  <table name='ZRPLICHISTORY' key='CODE' gen='GEN_ZRPLICHISTORY_ID' fullbak='1'/>
</tree>";

        /// <summary>
        /// The bytes go to Load unchanged, so the tree mirrors whatever XML the caller supplies,
        /// including a backup's own tree, which may differ from CfgXml.
        /// </summary>
        public BackTree(byte[] data)
        {
            Load(data);
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes writes no byte-order mark, so the result begins with the tree
        /// element and can be given straight back to the constructor; each call builds a new array.
        /// </summary>
        public static byte[] GetCfgData()
        {
            return Encoding.UTF8.GetBytes(CfgXml);
        }
    }
}
