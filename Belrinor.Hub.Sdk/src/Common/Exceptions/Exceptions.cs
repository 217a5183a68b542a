using System;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    /// <summary>
    /// An asset operation failed; the cause is the inner exception.
    /// </summary>
    public class MxAssetException : Exception
    {
        public MxAssetException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FilePathAlreadyExistsException : Exception
    {
        public FilePathAlreadyExistsException(string message) : base(message) { }
    }

    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message) { }
    }

    /// <summary>
    /// The hub could not be reached or refused the request (no login, network error, error status).
    /// </summary>
    public class MxHubConnectionException : Exception
    {
        public MxHubConnectionException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
