// Stands in for the Visual FoxPro OLE DB provider's command: "SELECT * FROM <table>", and the stored procedure
// ExecScript running a script of CREATE TABLE, USE, COPY TO ... TYPE FOXPLUS and CLOSE TABLES ALL lines.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace FoxPro
{
    public class VfpCommand : DbCommand
    {
        private readonly VfpParameterCollection _Parameters = new VfpParameterCollection();
        private VfpConnection _Connection;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
            set { _Connection = (VfpConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => _Parameters;

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new VfpParameter();
        }

        /// <summary>
        /// Always throws here, while a provider command returns the first column of the first row.
        /// </summary>
        public override object ExecuteScalar()
        {
            throw new NotSupportedException();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // Only the exact form SELECT * FROM table is recognized; column lists, WHERE clauses
            // and any other statement throw.
            Match m = Regex.Match(CommandText.Trim(), @"^SELECT\s+\*\s+FROM\s+(\S+)$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new InvalidOperationException("Command contains unrecognized phrase/keyword.");
            return DbfFile.Read(_Connection.TablePath(m.Groups[1].Value), out _).CreateDataReader();
        }

        public override int ExecuteNonQuery()
        {
            // Only the ExecScript stored procedure runs here, and only the few script lines
            // RunLine knows; any other command text throws, where the provider also runs plain SQL
            // statements.
            if (CommandType != CommandType.StoredProcedure || CommandText != "ExecScript")
                throw new InvalidOperationException("Command contains unrecognized phrase/keyword.");
            foreach (string line in ((string)_Parameters[0].Value).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                RunLine(line.Trim());
            return -1;
        }

        private void RunLine(string line)
        {
            Match m;
            if ((m = Regex.Match(line, @"^CREATE\s+TABLE\s+(\S+)\s*\((.*)\)$", RegexOptions.IgnoreCase)).Success)
            {
                List<DbfField> fields = Regex.Matches(m.Groups[2].Value, @"\[([^\]]+)\]\s+(\w+)(?:\((\d+)(?:,(\d+))?\))?").Cast<Match>()
                    .Select(f => DbfField.FromSql(f.Groups[1].Value, f.Groups[2].Value, f.Groups[3].Value, f.Groups[4].Value)).ToList();
                DbfFile.Write(_Connection.TablePath(m.Groups[1].Value), fields, new DataTable(), false);
            }
            else if (Regex.IsMatch(line, @"^CLOSE\s+TABLES\s+ALL$", RegexOptions.IgnoreCase))
            {
                _Connection.UsedTable = null;
            }
            else if ((m = Regex.Match(line, @"^USE\s+(\S+)$", RegexOptions.IgnoreCase)).Success)
            {
                _Connection.UsedTable = _Connection.TablePath(m.Groups[1].Value);
            }
            else if ((m = Regex.Match(line, @"^COPY\s+TO\s+(\S+)\s+TYPE\s+FOXPLUS$", RegexOptions.IgnoreCase)).Success)
            {
                DataTable rows = DbfFile.Read(_Connection.UsedTable, out List<DbfField> fields);
                DbfFile.Write(_Connection.TablePath(m.Groups[1].Value), fields.Select(f => f.ToFoxPlus()).ToList(), rows, true);
            }
            else
            {
                throw new InvalidOperationException("Command contains unrecognized phrase/keyword.");
            }
        }
    }
}
