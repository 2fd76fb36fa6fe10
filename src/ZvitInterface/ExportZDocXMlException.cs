using System;

namespace ZvitInterface
{
    /// <summary>A document could not be exported to XML.</summary>
    [Serializable]
    public class ExportZDocXMlException : Exception
    {
        public ExportZDocXMlException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
