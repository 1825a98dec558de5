// Stand-in for the AWS SDK for Unity (namespace Amazon.CognitoIdentity): a plain stand-in, no real
// AWS. The identity id lives in device storage, so each device folder is one player.
using System;
using System.IO;

namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

    public class AmazonCognitoIdentityResult<T>
    {
        public T Response { get; }
        public Exception Exception { get; }

        public AmazonCognitoIdentityResult(T response, Exception exception)
        {
            Response = response;
            Exception = exception;
        }
    }

    public class CognitoAWSCredentials
    {
        public const string IdentityFileName = "cognito_identity";

        public RegionEndpoint Region { get; }

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            Region = region;
        }

        /// <summary>Delivers the device's identity id on the next frame.</summary>
        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback)
        {
            string id = null;
            Exception error = null;
            try { id = GetIdentityId(); }
            catch (Exception e) { error = e; }
            Device.NextFrame(() => callback?.Invoke(new AmazonCognitoIdentityResult<string>(id, error)));
        }

        /// <summary>The id kept in persistentDataPath/cognito_identity, made on first use.</summary>
        public string GetIdentityId()
        {
            string folder = UnityEngine.Application.persistentDataPath;
            string path = Path.Combine(folder, IdentityFileName);
            if (File.Exists(path))
            {
                string stored = File.ReadAllText(path).Trim();
                if (stored.Length > 0)
                {
                    return stored;
                }
            }
            string id = Region.SystemName + ":" + Guid.NewGuid().ToString();
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, id);
            return id;
        }
    }
}
