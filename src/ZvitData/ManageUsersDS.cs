/*
 * Typed DataSet with three independent tables, Workgroups, RoleCust and IUser, each listing
 * records by code or rcd with a name or login; no relation links them. RoleCust and IUser have the
 * same schema as in ManageRolesDS, but they are separate nested types, so a row of one cannot be
 * cast to the other.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>User administration: work groups, roles and users, each listed by its code.</summary>
    public class ManageUsersDS : DataSet
    {
        public ManageUsersDS() : base("ManageUsersDS")
        {
            // The tables are added in this order, so by index Tables[0] is Workgroups, Tables[1]
            // RoleCust and Tables[2] IUser.
            Tables.Add(Workgroups);
            Tables.Add(RoleCust);
            Tables.Add(IUser);
        }

        public WorkgroupsDataTable Workgroups { get; } = new WorkgroupsDataTable();

        public RoleCustDataTable RoleCust { get; } = new RoleCustDataTable();

        public IUserDataTable IUser { get; } = new IUserDataTable();

        public class WorkgroupsDataTable : TypedTable<WorkgroupsRow>
        {
            /// <summary>
            /// Rows expose only code, so name is read as row["name"].
            /// </summary>
            public WorkgroupsDataTable() : base("Workgroups", "code", typeof(long), "name", typeof(string)) { }
        }

        public class WorkgroupsRow : DataRow
        {
            internal WorkgroupsRow(DataRowBuilder rb) : base(rb) { }

            public long code { get => (long)this["code"]; set => this["code"] = value; }
        }

        public class RoleCustDataTable : TypedTable<RoleCustRow>
        {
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
