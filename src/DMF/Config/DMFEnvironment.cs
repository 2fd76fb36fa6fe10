using System;
using System.Collections.Generic;
using System.Globalization;

namespace DMF.Config
{
    /// <summary>
    /// The program's environment: named settings (e.g. "remote_server") and the provider through which
    /// every server object is resolved. The caller (main program, tests, example) sets CurrEnvironment.
    /// </summary>
    public class DMFEnvironment : Dictionary<string, object>
    {
        public static DMFEnvironment CurrEnvironment { get; set; }

        public static CultureInfo AppCulture { get; } = new CultureInfo("uk-UA");

        public IObjectProvider Provider { get; set; }

        public static T GetObject<T>()
        {
            return (T)CurrEnvironment.Provider.GetObject(typeof(T));
        }
    }
}
