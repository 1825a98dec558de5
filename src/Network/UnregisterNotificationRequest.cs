/*
 * Calls the "unregisterNotification" Lambda with an empty payload; status 200 yields
 * UnregisterNotificationResponseData for successAction, any other status is logged and passed to
 * errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class UnregisterNotificationRequest
    {
        public UnregisterNotificationRequest()
        {
        }
        
        public void Send(Action<UnregisterNotificationResponseData> successAction, Action<long> errorAction)
        {
            // No token or ARN is sent, unlike RegisterNotificationRequest; the struct is left
            // unassigned, which compiles only while it has no instance fields.
            UnregisterNotificationRequestData data;

            string json = JsonConvert.SerializeObject(data);
            AWSClient.GetInstance().ExecuteLambda(
                "unregisterNotification",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        UnregisterNotificationResponseData response
                            = JsonConvert.DeserializeObject<UnregisterNotificationResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/unregisterNotification error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
