// The namespace ZvitInterface.Utl is imported by several files (Backup.cs, Globals.cs, Utils.cs, ...);
// the helpers they use from it live elsewhere.
namespace ZvitInterface.Utl
{
}
