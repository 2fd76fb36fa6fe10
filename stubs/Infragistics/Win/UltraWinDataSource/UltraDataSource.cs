// Stands in for Infragistics.Win.UltraWinDataSource: a designer data source with one band of columns.
using System.Collections.Generic;
using System.ComponentModel;

namespace Infragistics.Win.UltraWinDataSource
{
    public class UltraDataSource : Component, ISupportInitialize
    {
        public UltraDataSource(IContainer container)
        {
            container.Add(this);
        }

        public UltraDataBand Band { get; } = new UltraDataBand();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class UltraDataBand
    {
        public UltraDataColumnsCollection Columns { get; } = new UltraDataColumnsCollection();
    }

    public class UltraDataColumnsCollection
    {
        private readonly List<UltraDataColumn> _Columns = new List<UltraDataColumn>();

        public void AddRange(object[] columns)
        {
            foreach (UltraDataColumn column in columns)
                _Columns.Add(column);
        }
    }

    public class UltraDataColumn
    {
        public UltraDataColumn(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
