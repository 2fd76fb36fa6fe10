using System;

namespace ZvitInterface
{
    /// <summary>An exported XML file does not pass its schema.</summary>
    [Serializable]
    public class ExportZDocXMLValidationException : Exception
    {
        public ExportZDocXMLValidationException(string message) : base(message)
        {
        }
    }
}
