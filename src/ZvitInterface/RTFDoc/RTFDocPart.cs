using System;

namespace ZvitInterface.RTFDoc
{
    /// <summary>Parts of an RTF document.</summary>
    [Flags]
    public enum RTFDocPart
    {
        LetterHead = 1,
        MainDocument = 2,
        PrintForm = 4
    }
}
