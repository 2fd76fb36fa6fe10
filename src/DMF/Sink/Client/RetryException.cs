using System;

namespace DMF.Sink.Client
{
    /// <summary>A failed server call that may be repeated (the connection was lost).</summary>
    public class RetryException : Exception
    {
        public RetryException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
