// Stand-in for the program's application server and its database: in-process services over an in-memory
// DataSet store, loaded from a data file the caller names. Each partial file adds one service contract.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DMF.Config;

namespace Server
{
    public partial class AppServer : IObjectProvider
    {
        /// <summary>The database: one table per table name of the library's typed data sets, plus the server's own.</summary>
        public readonly DataSet Store = new DataSet("Store");

        public AppServer(string dataFile)
        {
            foreach (Type t in typeof(ZvitData.OrgDS).Assembly.GetTypes())
            {
                if (!t.IsSubclassOf(typeof(DataSet)) || t.Namespace == null || !t.Namespace.StartsWith("ZvitData") || t.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                foreach (DataTable table in ((DataSet)Activator.CreateInstance(t)).Tables)
                    AddSchema(table.TableName, table.Columns.Cast<DataColumn>().Select(c => (c.ColumnName, c.DataType)));
            }
            // The server's own tables: settings by name, the event journal.
            AddSchema("GCFG", new[] { ("NAME", typeof(string)), ("VALUE", typeof(string)) });
            AddSchema("EVENTS", new[] { ("CODE", typeof(long)), ("USERID", typeof(long)), ("ORGCODE", typeof(long)), ("EVENT", typeof(int)),
                ("TEXT", typeof(string)), ("CARDCODE", typeof(long)), ("DATE", typeof(DateTime)) });
            // Each contract file adds the server tables it needs in a method named Schema<Area>().
            foreach (var m in GetType().GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
                if (m.Name.StartsWith("Schema") && m.GetParameters().Length == 0)
                    m.Invoke(this, null);
            Store.ReadXml(dataFile, XmlReadMode.IgnoreSchema);
            Store.AcceptChanges();
        }

        public void AddSchema(string tableName, IEnumerable<(string name, Type type)> columns)
        {
            DataTable table = Store.Tables.Contains(tableName) ? Store.Tables[tableName] : Store.Tables.Add(tableName);
            foreach (var (name, type) in columns)
                if (!table.Columns.Contains(name))
                    table.Columns.Add(name, type).ColumnMapping = MappingType.Attribute;
        }

        /// <summary>Every contract the server implements is served by this one object.</summary>
        public object GetObject(Type type) => type.IsInstanceOfType(this) ? this : null;

        public IEnumerable<DataRow> Rows(string table) => Store.Tables[table].Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);

        public IEnumerable<DataRow> Rows(string table, string column, object value) =>
            Rows(table).Where(r => !r.IsNull(column) && Equals(Convert.ChangeType(value, r.Table.Columns[column].DataType), r[column]));

        public DataRow Row(string table, string column, object value) => Rows(table, column, value).FirstOrDefault();

        /// <summary>Copies the rows into a (typed) table, column by column where the names match.</summary>
        public T Fill<T>(T dst, IEnumerable<DataRow> rows) where T : DataTable
        {
            foreach (DataRow src in rows)
            {
                DataRow row = dst.NewRow();
                foreach (DataColumn c in dst.Columns)
                    if (src.Table.Columns.Contains(c.ColumnName) && !src.IsNull(c.ColumnName))
                        row[c] = Convert.ChangeType(src[c.ColumnName], c.DataType);
                dst.Rows.Add(row);
            }
            dst.AcceptChanges();
            return dst;
        }

        /// <summary>Adds a store row from a client row, column by column where the names match.</summary>
        public DataRow Insert(string table, DataRow src)
        {
            DataTable t = Store.Tables[table];
            DataRow row = t.NewRow();
            foreach (DataColumn c in src.Table.Columns)
                if (t.Columns.Contains(c.ColumnName) && !src.IsNull(c))
                    row[c.ColumnName] = Convert.ChangeType(src[c], t.Columns[c.ColumnName].DataType);
            t.Rows.Add(row);
            return row;
        }

        private readonly Dictionary<string, long> _lastKeys = new Dictionary<string, long>();

        /// <summary>A new key for a table, as a generator gives it: past the largest key and past every key given before, so
        /// the keys of deleted rows are not given again.</summary>
        public long NewKey(string table, string column = "CODE") =>
            _lastKeys[table] = Math.Max(_lastKeys.TryGetValue(table, out long last) ? last : 0,
                Rows(table).Where(r => !r.IsNull(column)).Select(r => Convert.ToInt64(r[column])).DefaultIfEmpty(0).Max()) + 1;

        public string Setting(string name) => (string)Row("GCFG", "NAME", name)?["VALUE"];

        public void SetSetting(string name, object value)
        {
            DataRow row = Row("GCFG", "NAME", name) ?? Store.Tables["GCFG"].Rows.Add(name);
            row["VALUE"] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool Flag(string name) => Setting(name) == "1" || string.Equals(Setting(name), "true", StringComparison.OrdinalIgnoreCase);
    }
}
