/*
 * Registers a push token with the "registerNotification" Lambda, sending it together with an
 * application ARN; a 200 reply is parsed into RegisterNotificationResponseData for successAction,
 * otherwise the status goes to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class RegisterNotificationRequest
    {
        public RegisterNotificationRequest()
        {
        }
        
        public void Send(string token, string applicationARN, Action<RegisterNotificationResponseData> successAction, Action<long> errorAction)
        {
            RegisterNotificationRequestData data;
            data.Token = token;
            data.ApplicationARN = applicationARN;

            // Both strings are serialized as given, so an empty token is sent as an empty value
            // rather than rejected here.
            string json = JsonConvert.SerializeObject(data);
            AWSClient.GetInstance().ExecuteLambda(
                "registerNotification",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        RegisterNotificationResponseData response
                            = JsonConvert.DeserializeObject<RegisterNotificationResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/registerNotification error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
