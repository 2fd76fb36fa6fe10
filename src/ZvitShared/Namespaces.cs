// Namespaces of the program that the library's files import but take no type from.
namespace ZvitShared.Constants { }
