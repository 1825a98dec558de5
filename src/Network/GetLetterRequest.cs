/*
 * Fetches one letter by ID from the "getLetter" Lambda; the result comes back later through
 * successAction with GetLetterResponseData on status 200, or through errorAction with the status
 * code otherwise.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class GetLetterRequest
    {
        public GetLetterRequest()
        {
        }

        public void Send(string letterID, Action<GetLetterResponseData> successAction, Action<long> errorAction)
        {
            GetLetterRequestData data;
            // C# definite assignment means the payload struct cannot gain another field without it
            // being set here before serialization.
            data.LetterID = letterID;
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "getLetter",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        GetLetterResponseData response
                            = JsonConvert.DeserializeObject<GetLetterResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/getLetter error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
