/*
 * Typed DataSet with two unrelated tables: RoleCust, with code and name, and IUser, with rcd and
 * login; no relation joins them. The row types expose only the key column, so name and login are
 * read through the indexer. The nested types here are distinct from the like-named ones in
 * ManageUsersDS.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>Role administration: roles and the users of a role, each listed by its code.</summary>
    public class ManageRolesDS : DataSet
    {
        public ManageRolesDS() : base("ManageRolesDS")
        {
            Tables.Add(RoleCust);
            Tables.Add(IUser);
        }

        public RoleCustDataTable RoleCust { get; } = new RoleCustDataTable();

        public IUserDataTable IUser { get; } = new IUserDataTable();

        public class RoleCustDataTable : TypedTable<RoleCustRow>
        {
            /// <summary>
            /// Column names are lower-case here; the DataTable name lookup falls back to a
            /// case-insensitive match, so "CODE" also finds code.
            /// </summary>
            public RoleCustDataTable() : base("RoleCust", "code", typeof(long), "name", typeof(string)) { }
        }

        public class RoleCustRow : DataRow
        {
            internal RoleCustRow(DataRowBuilder rb) : base(rb) { }

            public long code { get => (long)this["code"]; set => this["code"] = value; }
        }

        public class IUserDataTable : TypedTable<IUserRow>
        {
            public IUserDataTable() : base("IUser", "rcd", typeof(long), "login", typeof(string)) { }
        }

        public class IUserRow : DataRow
        {
            internal IUserRow(DataRowBuilder rb) : base(rb) { }

            public long rcd { get => (long)this["rcd"]; set => this["rcd"] = value; }
        }
    }
}
