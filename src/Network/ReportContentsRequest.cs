/*
 * Reports content to the "reportContents" Lambda by a caller-chosen type string and ID; a 200
 * reply is parsed into ReportContentsResponseData for successAction, any other status is logged
 * and passed to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class ReportContentsRequest
    {
        public ReportContentsRequest()
        {
        }

        public void Send(string type, string id, Action<ReportContentsResponseData> successAction, Action<long> errorAction)
        {
            ReportContentsRequestData data;
            // Type is a free-form string; nothing here constrains which values are sent.
            data.Type = type;
            data.ID = id;
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "reportContents",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        ReportContentsResponseData response
                            = JsonConvert.DeserializeObject<ReportContentsResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/reportContents error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
