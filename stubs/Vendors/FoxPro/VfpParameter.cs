// Stands in for the Visual FoxPro OLE DB provider's command parameters and their collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace FoxPro
{
    public class VfpParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }

    public class VfpParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> _Items = new List<DbParameter>();

        public override int Count => _Items.Count;
        public override object SyncRoot => _Items;
        /// <summary>
        /// Takes a null or an already contained parameter without complaint, where ADO.NET's
        /// provider collections throw.
        /// </summary>
        public override int Add(object value) { _Items.Add((DbParameter)value); return _Items.Count - 1; }
        public override void AddRange(Array values) => _Items.AddRange(values.Cast<DbParameter>());
        public override void Clear() => _Items.Clear();
        public override bool Contains(object value) => _Items.Contains(value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_Items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => _Items.GetEnumerator();
        public override int IndexOf(object value) => _Items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => _Items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => _Items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => _Items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => _Items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _Items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => _Items[index];
        /// <summary>
        /// An unknown name fails with the list's ArgumentOutOfRangeException, not the
        /// IndexOutOfRangeException that the provider collections give.
        /// </summary>
        protected override DbParameter GetParameter(string parameterName) => _Items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => _Items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => _Items[IndexOf(parameterName)] = value;
    }
}
