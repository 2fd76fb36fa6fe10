using System.Text;
using ZvitInterface.Backup;

namespace PayInterface.Backup
{
    /// <summary>
    /// The table tree of the payroll (ZRP) part of a backup, in the XML of TreeNode. Its tables are
    /// all children of the root, in upload order; ORG maps the archive's firm to the local one.
    /// </summary>
    public class PayBackTree : TreeNode
    {
        private const string CfgXml =
@"<tree>
  <table name='ORG' key='CODE' gen='GEN_ORG_ID'/>
  <table name='HBDEPART' key='CODE' gen='GEN_HBDEPART_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
  <table name='PHYSPERSONS' key='CODE' gen='GEN_PHYSPERSONS_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
  <table name='ZRPVO' key='CODE' gen='GEN_ZRPVO_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
  <table name='ZRPHBSPSOST' key='CODE' gen='GEN_ZRPHBSPSOST_ID'><ref table='ORG' field='CODE' src='IDORG'/></table>
  <table name='ZRPREPCFG' key='CODE' gen='GEN_ZRPREPCFG_ID'><ref table='ORG' field='CODE' src='IDORG'/><ref table='ZRPVO' field='CODE' src='IDVO'/></table>
  <table name='ZRPBOARD' key='CODE' gen='GEN_ZRPBOARD_ID'><ref table='PHYSPERSONS' field='CODE' src='IDPERS'/></table>
  <table name='ZRPCALCVO' key='CODE' gen='GEN_ZRPCALCVO_ID'><ref table='PHYSPERSONS' field='CODE' src='IDPERS'/><ref table='ZRPVO' field='CODE' src='IDVO'/></table>
  <table name='ZRPLICHISTORY' key='CODE' gen='GEN_ZRPLICHISTORY_ID'/>
</tree>";

        public PayBackTree(byte[] data)
        {
            Load(data);
        }

        public static byte[] GetCfgData()
        {
            return Encoding.UTF8.GetBytes(CfgXml);
        }
    }
}
