// Stand-in for the application server's certificate service: the certificate registry (CERTIF table)
// and the certificate requests (CERTREQ table).
using System;
using System.Data;
using System.Linq;
using ZvitData;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : ICert
    {
        private void SchemaCert()
        {
            AddSchema("CERTREQ", new[] { ("SERIAL", typeof(string)), ("NAME", typeof(string)),
                ("ORGEDRPOU", typeof(string)), ("DRFO", typeof(string)), ("REQTYPE", typeof(short)) });
        }

        private static bool Same(DataRow r, string column, string value) =>
            string.Equals(r.IsNull(column) ? null : (string)r[column], string.IsNullOrEmpty(value) ? null : value, StringComparison.OrdinalIgnoreCase);

        /// <summary>Registry rows by key identifier; for signing only the signing certificates.</summary>
        public CertDS.CERTIFDataTable GetCertBySerial(string serial, CertAppointment appointment) =>
            Fill(new CertDS().CERTIF, Rows("CERTIF").Where(r => Same(r, "SERIAL", serial)
                && (appointment != CertAppointment.Sign || !r.IsNull("FORSIGN") && (int)r["FORSIGN"] == 1)));

        private DataRow CertReq(string serial) => Rows("CERTREQ").FirstOrDefault(r => Same(r, "SERIAL", serial));

        public object[] GetOwnerInfoBySerial(string serial)
        {
            DataRow r = CertReq(serial);
            return r == null ? null : new[] { r["NAME"], r["REQTYPE"] };
        }

        public CertReqInfo GetCertReqInfoBySerial(string serial)
        {
            DataRow r = CertReq(serial);
            return r == null ? null : new CertReqInfo
            {
                Edrpou = r["ORGEDRPOU"] as string,
                Drfo = r["DRFO"] as string,
                Title = r["NAME"] as string,
                ReqType = r.IsNull("REQTYPE") ? 0 : (CertReqTypes)(short)r["REQTYPE"]
            };
        }

        /// <summary>The owner's registry rows (personal code and organisation code).</summary>
        public CertDS.CERTIFDataTable GetCertReestrWithoutCCSwitch(string drfo, string edrpou) =>
            Fill(new CertDS().CERTIF, Rows("CERTIF").Where(r => Same(r, "DRFO", drfo) && Same(r, "EDRPOU", edrpou)));

        /// <summary>New rows get a new CODE; changed rows overwrite the stored row of their CODE.</summary>
        public void SaveCertReestr(CertDS.CERTIFDataTable table)
        {
            foreach (DataRow src in table.Rows)
            {
                if (src.RowState == DataRowState.Added)
                {
                    Insert("CERTIF", src)["CODE"] = NewKey("CERTIF");
                }
                else if (src.RowState == DataRowState.Modified)
                {
                    DataRow dst = Row("CERTIF", "CODE", src["CODE"]);
                    foreach (DataColumn c in table.Columns)
                        dst[c.ColumnName] = src[c];
                }
            }
            table.AcceptChanges();
        }
    }
}
