// Stand-in for the AWS SDK for Unity (namespaces Amazon.Lambda, Amazon.Lambda.Model): a plain
// stand-in, no real AWS. Invoking the function hands the payload to the GameServer stand-in.
using System;
using System.IO;
using System.Text;
using Amazon.CognitoIdentity;
using Amazon.Lambda.Model;
using Amazon.Runtime;

namespace Amazon.Lambda
{
    public enum InvocationType
    {
        RequestResponse,
    }

    public class AmazonLambdaClient
    {
        readonly CognitoAWSCredentials _credentials;

        public AmazonLambdaClient(CognitoAWSCredentials credentials, RegionEndpoint region)
        {
            _credentials = credentials;
        }

        /// <summary>The server answers at once; the callback comes on the next frame. A server
        /// failure arrives as AmazonServiceException, no network as WebException ConnectFailure.</summary>
        public void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback)
        {
            InvokeResponse response = null;
            Exception error = null;
            if (Device.Offline)
            {
                error = Device.NoNetwork("Lambda");
            }
            else
            {
                try
                {
                    string answer = GameServer.Server.Handle(_credentials.GetIdentityId(), request.Payload);
                    response = new InvokeResponse
                    {
                        Payload = new MemoryStream(Encoding.UTF8.GetBytes(answer)),
                    };
                }
                catch (Exception e)
                {
                    error = new AmazonServiceException("Lambda function " + request.FunctionName + " failed: " + e.Message, e);
                }
            }
            Device.NextFrame(() => callback?.Invoke(new AmazonServiceResult<InvokeRequest, InvokeResponse>(response, error)));
        }
    }
}

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        public string Payload { get; set; }
        public InvocationType InvocationType { get; set; }
    }

    public class InvokeResponse
    {
        public MemoryStream Payload { get; set; }
    }
}
