/*
 * Typed DataSet with one table, User, holding a user's CODE and settings: SHOWALLEVENTS, the PX
 * group (proxy address, login, password and domain), SPLITLOGIN and AUTHTYPE. Every setting column
 * has both a typed property and an Is...Null helper. The properties throw on DBNull, so each read
 * is guarded by its helper.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>Users: the record of one user with its journal and proxy settings.</summary>
    public class UsersDS : DataSet
    {
        public UsersDS() : base("UsersDS")
        {
            Tables.Add(User);
        }

        public UserDataTable User { get; } = new UserDataTable();

        public class UserDataTable : TypedTable<UserRow>
        {
            /// <summary>
            /// PX, SHOWALLEVENTS, SPLITLOGIN and AUTHTYPE are short, not bool, so callers compare
            /// them with numbers.
            /// </summary>
            public UserDataTable() : base("User", "CODE", typeof(long), "SHOWALLEVENTS", typeof(short), "PX", typeof(short),
                "PXURL", typeof(string), "PXLOGIN", typeof(string), "PXPWD", typeof(string), "PXDOMAIN", typeof(string),
                "SPLITLOGIN", typeof(short), "AUTHTYPE", typeof(short))
            {
            }
        }

        public class UserRow : DataRow
        {
            internal UserRow(DataRowBuilder rb) : base(rb) { }

            /// <summary>
            /// CODE has no typed property, so read it as row["CODE"].
            /// </summary>
            public short SHOWALLEVENTS { get => (short)this["SHOWALLEVENTS"]; set => this["SHOWALLEVENTS"] = value; }
            public short PX { get => (short)this["PX"]; set => this["PX"] = value; }
            public string PXURL { get => (string)this["PXURL"]; set => this["PXURL"] = value; }
            public string PXLOGIN { get => (string)this["PXLOGIN"]; set => this["PXLOGIN"] = value; }
            public string PXPWD { get => (string)this["PXPWD"]; set => this["PXPWD"] = value; }
            public string PXDOMAIN { get => (string)this["PXDOMAIN"]; set => this["PXDOMAIN"] = value; }
            public short SPLITLOGIN { get => (short)this["SPLITLOGIN"]; set => this["SPLITLOGIN"] = value; }
            public short AUTHTYPE { get => (short)this["AUTHTYPE"]; set => this["AUTHTYPE"] = value; }

            public bool IsSHOWALLEVENTSNull() => IsNull("SHOWALLEVENTS");
            public bool IsPXNull() => IsNull("PX");
            public bool IsPXURLNull() => IsNull("PXURL");
            public bool IsPXLOGINNull() => IsNull("PXLOGIN");
            public bool IsPXPWDNull() => IsNull("PXPWD");
            public bool IsPXDOMAINNull() => IsNull("PXDOMAIN");
            public bool IsSPLITLOGINNull() => IsNull("SPLITLOGIN");
            public bool IsAUTHTYPENull() => IsNull("AUTHTYPE");
        }
    }
}
