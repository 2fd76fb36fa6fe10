using System;

namespace ZvitInterface
{
    /// <summary>A document could not be converted from the bank (NBU) format to the tax service format.</summary>
    [Serializable]
    public class ZDocExpXmlNBU2GNAUException : Exception
    {
        public ZDocExpXmlNBU2GNAUException(string message) : base(message)
        {
        }
    }
}
