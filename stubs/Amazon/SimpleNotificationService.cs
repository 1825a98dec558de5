// Stand-in for the AWS SDK for Unity (namespace Amazon.SimpleNotificationService): a plain
// stand-in, no real AWS. The game only creates the client; push endpoints are made by the
// GameServer stand-in's registerNotification.
using Amazon.CognitoIdentity;

namespace Amazon.SimpleNotificationService
{
    public interface IAmazonSimpleNotificationService
    {
    }

    public class AmazonSimpleNotificationServiceClient : IAmazonSimpleNotificationService
    {
        public AmazonSimpleNotificationServiceClient(CognitoAWSCredentials credentials, RegionEndpoint region)
        {
        }
    }
}
