// Stand-in for the AWS SDK for Unity (namespaces Amazon.S3, Amazon.S3.Model): a plain stand-in,
// no real AWS. Objects are files under <GameServer.Server.Folder>/s3/<bucket>/<key>.
using System;
using System.IO;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
    public interface IAmazonS3
    {
        void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback);
    }

    public class AmazonS3Exception : AmazonServiceException
    {
        public AmazonS3Exception(string message) : base(message)
        {
        }
    }

    public class AmazonS3Client : IAmazonS3
    {
        public AmazonS3Client(CognitoAWSCredentials credentials, RegionEndpoint region)
        {
        }

        /// <summary>Reads the whole object into a MemoryStream (seekable, with Length); the
        /// callback comes on the next frame.</summary>
        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback)
        {
            GetObjectResponse response = null;
            Exception error = null;
            if (Device.Offline)
            {
                error = Device.NoNetwork("S3");
            }
            else
            {
                string path = Path.Combine(GameServer.Server.Folder, "s3", bucketName, key);
                if (File.Exists(path))
                {
                    response = new GetObjectResponse
                    {
                        ResponseStream = new MemoryStream(File.ReadAllBytes(path)),
                    };
                }
                else
                {
                    error = new AmazonS3Exception("NoSuchKey: " + bucketName + "/" + key);
                }
            }
            Device.NextFrame(() => callback?.Invoke(new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(response, error)));
        }
    }
}

namespace Amazon.S3.Model
{
    public class GetObjectRequest
    {
    }

    public class GetObjectResponse
    {
        public Stream ResponseStream { get; set; }
    }
}
