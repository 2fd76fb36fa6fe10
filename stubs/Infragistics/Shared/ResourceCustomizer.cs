// Stand-in for Infragistics.Shared.ResourceCustomizer: the texts of a component's strings.
using System.Collections.Generic;

namespace Infragistics.Shared
{
    public class ResourceCustomizer
    {
        private readonly Dictionary<string, string> _Strings;

        internal ResourceCustomizer(Dictionary<string, string> strings)
        {
            _Strings = strings;
        }

        public string GetCustomizedString(string name)
        {
            return _Strings.TryGetValue(name, out string s) ? s : null;
        }
    }
}
