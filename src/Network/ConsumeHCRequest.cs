/*
 * Sends the quantity as JSON to the "consumeHC" Lambda via AWSClient; on status 200 the body is
 * parsed into ConsumeHCResponseData for successAction, otherwise the status is logged and given to
 * errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class ConsumeHCRequest
    {
        public ConsumeHCRequest()
        {
        }

        public void Send(int quantity, Action<ConsumeHCResponseData> successAction, Action<long> errorAction)
        {
            // A struct local: every field must be assigned before it is serialized, so a field
            // added to the struct must be set here.
            ConsumeHCRequestData data;
            data.Quantity = quantity;
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "consumeHC",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        ConsumeHCResponseData response
                            = JsonConvert.DeserializeObject<ConsumeHCResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/consumeHC error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
