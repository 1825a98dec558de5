/*
 * Sends every game request through one Lambda function. Each request carries the request name and
 * JSON body plus the player's language, cosmetics, local HC earnings, config version and device
 * token. Each response is parsed and applied to the user model and ConfigModel. It is then checked
 * for a required app update and for maintenance, and a successful reply may download newer tuning
 * data from S3 before the callback fires. Callers get 200 for success, 400 for a server refusal,
 * 500 for other service errors, and 0 for parse or apply failures and connection failures. Setup
 * must run once before GetInstance.
 */
using System.IO;
using System;
using Newtonsoft.Json;
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using System.Net;
using Amazon.Runtime;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.SimpleNotificationService;
using Model;

namespace Network
{
    public class AWSClient
    {
        /// <summary>
        /// Serialized as the Lambda payload; the JsonProperty names form the contract with the
        /// server.
        /// </summary>
        public class Input
        {
            [JsonProperty(PropertyName="name")]
            public string Name;
            [JsonProperty(PropertyName="body")]
            public string Body;
            [JsonProperty(PropertyName="lang")]
            public string Lang;
            [JsonProperty(PropertyName="sync")]
            public SyncObject Sync;
            [JsonProperty(PropertyName="configVersion")]
            public int ConfigVersion;
            [JsonProperty(PropertyName="deviceToken")]
            public string DeviceToken;
            [JsonProperty(PropertyName="deviceTokenLoaded")]
            public bool DeviceTokenLoaded;
            [JsonProperty(PropertyName="applicationARN")]
            public string ApplicationARN;                                    
        }
        public class Output
        {
            [JsonProperty(PropertyName="success")]
            public bool Success;
            [JsonProperty(PropertyName="reason")]
            public string Reason;
            /// <summary>
            /// Unlike the other keys, this one is capitalized and must match the server response
            /// exactly.
            /// </summary>
            [JsonProperty(PropertyName="Synced")]
            public bool Synced;
            [JsonProperty(PropertyName="user")]
            public ResponseUserData User;                        
            [JsonProperty(PropertyName="config")]
            public ResponseConfig Config;
            /// <summary>
            /// Kept untyped and written back to JSON text, so each request class can deserialize it
            /// into its own response type.
            /// </summary>
            [JsonProperty(PropertyName="result")]
            public object Result;                  
        }

        /// <summary>
        /// When either event fires, the request's callback is not called.
        /// </summary>
        public BinaryUpdateEvent BinaryUpdateEvent = new BinaryUpdateEvent();
        public MaintainanceModeEvent MaintainanceModeEvent = new MaintainanceModeEvent();

        public static RegionEndpoint regionEndpoint = RegionEndpoint.USWest2;
        public const string applicationARN = "SNS_APPLICATION_ARN_PLACEHOLDER";
        public const string awsIdentityPoolID = "COGNITO_IDENTITY_POOL_ID_PLACEHOLDER";
        public const string S3BucketName = "sekkyou-tuning";
        public const string TuningFileNameTemplate = "Tuning{0}.bytes";

        /// <summary>
        /// Created by Setup; GetInstance throws until then.
        /// </summary>
        static AWSClient sAWSClient = null;

        CognitoAWSCredentials _credentials;
        AmazonLambdaClient _lambdaClient = null;
        AmazonS3Client _s3Client = null;
        IAmazonSimpleNotificationService _snsClient = null;
        IUserModel _user;

        /// <summary>
        /// Private, so instances come only from Setup. The identity lookup runs asynchronously and
        /// only logs its result.
        /// </summary>
        AWSClient(IUserModel user)
        {
            _credentials = new CognitoAWSCredentials(awsIdentityPoolID, regionEndpoint);
            _credentials.GetIdentityIdAsync((AmazonCognitoIdentityResult<string> result) =>
            {
                string identityId = result.Response;
                Debug.Log("identityId=" + identityId);
            });
            _user = user;

        }

        /// <summary>
        /// The initializer is attached and the UnityWebRequest HTTP client is chosen before the
        /// instance is built. Calling Setup again replaces the instance.
        /// </summary>
        public static void Setup(GameObject go, IUserModel userDataInterface)
        {
            Amazon.UnityInitializer.AttachToGameObject(go);
            AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
            sAWSClient = new AWSClient(userDataInterface);
        }

        public static AWSClient GetInstance()
        {
            if (sAWSClient == null)
            {
                throw new Exception("Setup() needs to be called first");
            }
            return sAWSClient;
        }

        /// <summary>
        /// The SNS, Lambda and S3 clients are each created on first use, and all share the Cognito
        /// credentials and the region.
        /// </summary>
        public IAmazonSimpleNotificationService SnsClient
        {
            get {

                if (_snsClient == null)
                {
                    _snsClient = new AmazonSimpleNotificationServiceClient(_credentials, regionEndpoint);
                }
                return _snsClient;
            }
        }

        AmazonLambdaClient lambda()
        {
            if (_lambdaClient == null)
            {
                _lambdaClient = new AmazonLambdaClient(_credentials, regionEndpoint);
            }
            return _lambdaClient;
        }

        IAmazonS3 S3Client
        {
            get
            {
                if (_s3Client == null)
                {
                    _s3Client = new AmazonS3Client(_credentials, regionEndpoint);
                }
                return _s3Client;
            }
        }

        void executeLambda(string name, string body, Action<int,string> callback)
        {
            SyncObject syncData = 
                new SyncObject()
                {
                    BG = _user.CurrentBG,
                    Avatar = _user.CurrentAvatar,
                    EarnedHC = _user.GetEarnedHC(),
                    EarnedSC = 0,
                };
            var configModel = ModelManager.GetData<ConfigModel>();
            var lambdaInput = 
                new Input()
                 {
                  Name = name,
                  Body = body,
                  Lang = _user.GetLanguage(),
                  Sync = syncData,
                  ConfigVersion = configModel.Version,
                  DeviceToken = _user.GetDeviceToken(),
                  DeviceTokenLoaded = _user.IsDeviceTokenLoaded(),
                  ApplicationARN = applicationARN,
                 };
            string jsonInput = JsonConvert.SerializeObject(lambdaInput);

            // RequestResponse waits for the function's result, so the response Payload holds the
            // function's output.
            var req = new InvokeRequest()
            {
                FunctionName = "sekkyou-production-main",
                Payload = jsonInput,
                InvocationType = InvocationType.RequestResponse,
            };

            Debug.Log($"request={jsonInput}");

            lambda().InvokeAsync(req, (AmazonServiceResult<InvokeRequest, InvokeResponse> res) => 
            {       
                if (res.Exception == null) {
                    var sr = new StreamReader(res.Response.Payload);
                    var msg = sr.ReadToEnd();
                    Debug.Log($"response={msg}");

                    Output output = null;
                    string resultText = string.Empty;
                    try {
                        // A null Result is written as the text "null", which the request classes
                        // then deserialize.
                        output = JsonConvert.DeserializeObject<Output>(msg);
                        resultText = JsonConvert.SerializeObject(output.Result);                        
                    }
                    catch(Exception e) {
                        Debug.LogError("Failed JsonConvert: " + e.ToString());
                        callback(0, e.ToString());
                        return;
                    }

                    try {
                        // Local earnings are cleared before the new Remote data is applied, so
                        // TotalHC and TotalSC never count them twice.
                        if (output.Synced) {
                            _user.ResetSyncData();
                        }
                        if (output.User != null) {
                            _user.UpdateRemoteData(new RemoteUserData(output.User));
                        }
                        if (output.Config != null) {
                            configModel.Update(output.Config);
                        }                                
                    }
                    catch (Exception e) {
                        Debug.LogError("Failed Updating Local Data: " + e.ToString());
                        callback(0, e.ToString());
                        return;
                    }

                    // The update check comes before the maintenance check, and both come before
                    // the success path; either one ends the call without a callback.
                    if (configModel.RequiredBinaryVersion > Const.BinaryVersion) {
                        BinaryUpdateEvent.Invoke();
                        return;
                    }

                    if (configModel.MaintainanceMode) {
                        MaintainanceModeEvent.Invoke();
                        return;
                    }
                    
                    if (output.Success)
                    {
                        // Downloads only when the server's tuning version differs from the saved
                        // one. The callback then waits until the download has finished, whether or
                        // not it worked.
                        if (output.Config != null && ModelManager.GetData<UserModel>().TuningVersion != output.Config.TuningVersion) {

                            int tuningVersion = output.Config.TuningVersion;
                            S3Client.GetObjectAsync(S3BucketName, string.Format(TuningFileNameTemplate, tuningVersion), (responseObj) =>
                            {
                                if (responseObj.Exception != null)
                                {
                                    Debug.LogWarning(responseObj.Exception);
                                }
                                else
                                {
                                    var response = responseObj.Response;
                                    
                                    if (response.ResponseStream != null)
                                    {
                                        try {
                                            using (var reader = new BinaryReader(response.ResponseStream)) {
                                                // Reads the whole stream by its length and writes
                                                // the tuning file. It then loads the bytes into
                                                // MasterData and finally saves the new version. If
                                                // any step before SetTuningVersion fails, the old
                                                // version stays recorded, and a later request tries
                                                // the download again.
                                                var bytes = reader.ReadBytes((int)response.ResponseStream.Length);
                                                using (var fs = File.Create(Const.TuningFilepath)) {
                                                    fs.Write(bytes, 0, bytes.Length);
                                                }
                                                ModelManager.GetData<MasterData>().Load(bytes);
                                                ModelManager.GetData<UserModel>().SetTuningVersion(tuningVersion);
                                            }
                                            Debug.LogWarning($"Updated Tuning Data to Version = {tuningVersion}");
                                        }
                                        catch (Exception e) {
                                            // A failed read or write is a failed download: the
                                            // request still succeeds with the old tuning data.
                                            Debug.LogWarning(e);
                                        }
                                    }
                                }
                                callback(200, resultText);
                            });                                 
                        }
                        else {
                            callback(200, resultText);
                        }
                    }
                    else 
                    {
                        Debug.LogWarning($"Unsuccessful request reason={output.Reason}");                      
                        callback(400, resultText);
                    }
                } else {

                    // A message is taken only from the inner exception; without one, the callback
                    // gets an empty string.
                    var errorMessage = string.Empty;
                    if (res.Exception.InnerException != null) {
                        errorMessage = res.Exception.InnerException.ToString();
                    }
                    Debug.Log($"AWSClient error={errorMessage}");
                    if (res.Exception is WebException) {
                        var e = (WebException) res.Exception;
                        // A connection failure returns 0, the same status as a parse failure.
                        // Every other service error returns 500.
                        if (e.Status == WebExceptionStatus.ConnectFailure) {
                            callback(0, errorMessage);
                        } else {
                            callback(500, errorMessage);
                        }
                    } else {
                        callback(500, errorMessage);
                    }
                }
            });
        }

        /// <summary>
        /// Public entry point used by the request classes.
        /// </summary>
        public void ExecuteLambda(string name, string body, Action<int,string> callback)
        {
            executeLambda(name, body, callback);
        }
    }
}
