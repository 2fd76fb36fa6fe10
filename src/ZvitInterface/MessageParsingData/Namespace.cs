// The namespace ZvitInterface.MessageParsingData is imported by Client/Globals.cs; the parsed message
// types themselves are ZvitShared.MessageParsing.MessageParsingData.
namespace ZvitInterface.MessageParsingData
{
}
