/*
 * Submits a data-transfer code to the "finishDataTransfer" Lambda and returns the outcome
 * asynchronously through one of two callbacks, chosen only by the status code.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class FinishDataTransferRequest
    {
        public FinishDataTransferRequest()
        {
        }

        public void Send(string code, Action<FinishDataTransferResponseData> successAction, Action<long> errorAction)
        {
            FinishDataTransferRequestData data;
            data.Code = code;

            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "finishDataTransfer",
                json,
                (int statusCode, string resultText) => {
                    // Only 200 counts as success; the body is then parsed into
                    // FinishDataTransferResponseData. Any other code is logged and forwarded as a
                    // long to errorAction.
                    if (statusCode == 200)
                    {
                        FinishDataTransferResponseData response
                            = JsonConvert.DeserializeObject<FinishDataTransferResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/FinishDataTransfer error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
