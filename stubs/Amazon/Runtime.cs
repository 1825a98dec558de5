// Stand-in for the AWS SDK for Unity (namespace Amazon.Runtime): a plain stand-in, no real AWS.
using System;

namespace Amazon.Runtime
{
    /// <summary>Callback of every asynchronous service call, as in the SDK for Unity.</summary>
    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> result);

    /// <summary>Outcome of one call: Response when it worked, Exception when it did not.</summary>
    public class AmazonServiceResult<TRequest, TResponse>
    {
        public TResponse Response { get; }
        public Exception Exception { get; }

        public AmazonServiceResult(TResponse response, Exception exception)
        {
            Response = response;
            Exception = exception;
        }
    }

    /// <summary>An error answered by the service (the stand-in: the server failed or the object
    /// does not exist).</summary>
    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
