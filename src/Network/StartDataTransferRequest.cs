/*
 * Starts a data transfer by calling the "startDataTransfer" Lambda with an empty payload; a 200
 * reply is parsed into StartDataTransferResponseData for successAction, other statuses are logged
 * and passed to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class StartDataTransferRequest
    {
        public StartDataTransferRequest()
        {
        }
        
        public void Send(Action<StartDataTransferResponseData> successAction, Action<long> errorAction)
        {
            // Left unassigned, which C# accepts only because the struct has no instance fields, so
            // the body carries no values.
            StartDataTransferRequestData data;

            string json = JsonConvert.SerializeObject(data);
            AWSClient.GetInstance().ExecuteLambda(
                "startDataTransfer",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        StartDataTransferResponseData response
                            = JsonConvert.DeserializeObject<StartDataTransferResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/startDataTransfer error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
