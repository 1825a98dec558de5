/*
 * Sends a purchase receipt to the server action "applyReceipt". On 200 it passes the deserialized
 * Result to successAction; on any other status it passes the status to errorAction.
 */
using System;
using Newtonsoft.Json;

namespace Network
{
    public class ApplyReceiptRequest
    {
        public void Send(string receipt, Action<ApplyReceiptResponseData> successAction, Action<long> errorAction)
        {
            // Assigning a field of an uninitialized local compiles only for a struct, so this
            // request data is a value type.
            ApplyReceiptRequestData request;
            request.Receipt = receipt;

            string jsonText = JsonConvert.SerializeObject(request);

            AWSClient.GetInstance().ExecuteLambda("applyReceipt", jsonText, (int statusCode, string resultText) => {
                if (statusCode == 200) {
                    var data = JsonConvert.DeserializeObject<ApplyReceiptResponseData>(resultText);
                    successAction(data);
                } else {
                    UnityEngine.Debug.Log($"/applyReceipt error={statusCode}");
                    errorAction((long)statusCode);    
                }
            });
        }
    }
}
