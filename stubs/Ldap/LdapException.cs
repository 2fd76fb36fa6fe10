// Stands in for System.DirectoryServices.Protocols' LdapException and DirectoryOperationException.
namespace System.DirectoryServices.Protocols
{
    /// <summary>
    /// Derives straight from Exception in this stub, unlike the library, where LdapException
    /// derives from DirectoryException.
    /// </summary>
    public class LdapException : Exception
    {
        public LdapException(int errorCode, string message, string serverErrorMessage)
            : base(message)
        {
            ErrorCode = errorCode;
            ServerErrorMessage = serverErrorMessage;
        }

        public int ErrorCode { get; }
        public string ServerErrorMessage { get; }
    }

    public class DirectoryOperationException : Exception
    {
        public DirectoryOperationException(DirectoryResponse response)
            : base("The directory answered with result " + (int)response.ResultCode + ".")
        {
            Response = response;
        }

        public DirectoryResponse Response { get; }
    }
}
