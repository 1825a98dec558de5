/*
 * Requests the player ranking from the "getPlayerRanking" Lambda with an empty payload and routes
 * both non-200 statuses and exceptions after a 200 to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class GetPlayerRankingRequest
    {
        public GetPlayerRankingRequest()
        {
        }
         
        public void Send(Action<GetPlayerRankingResponseData> successAction, Action<long> errorAction)
        {
            // Declared but never assigned, which C# accepts only while the struct has no instance
            // fields to assign.
            GetPlayerRankingRequestData data;

            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "getPlayerRanking",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        // The try also covers successAction, so an exception thrown by the
                        // caller's handler is logged as a parse failure and errorAction then
                        // receives 200.
                        try
                        {
                            GetPlayerRankingResponseData response
                                = JsonConvert.DeserializeObject<GetPlayerRankingResponseData>(resultText);
                            successAction(response);
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.LogError ("Failed JsonConvert: " + e);
                            errorAction(statusCode);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/getPlayerRanking error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
