using System.Collections;
using System.Collections.Generic;

namespace ZvitInterface.RstCommon
{
    /// <summary>
    /// Conditions of a register configuration. Added conditions are found by name at once and take
    /// the place of the previous user conditions when Renew is called.
    /// </summary>
    public class ConditionsCollection : IEnumerable<Condition>
    {
        private readonly List<Condition> _items = new List<Condition>();
        private readonly List<Condition> _added = new List<Condition>();

        /// <summary>The first condition on this field, or null.</summary>
        public Condition this[string name] => _items.Find(c => c.Name == name) ?? _added.Find(c => c.Name == name);

        public void Add(Condition cond)
        {
            _added.Add(cond);
        }

        public void Renew()
        {
            _items.RemoveAll(c => c.UserFilterCond);
            _items.AddRange(_added);
            _added.Clear();
        }

        public IEnumerator<Condition> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
