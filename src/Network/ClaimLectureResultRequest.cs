/*
 * Claims the outcome of a lecture letter through the "claimLectureResult" action. On 200 the
 * Result JSON is deserialized for successAction; otherwise the status goes to errorAction.
 */
using System;
using Newtonsoft.Json;

namespace Network
{
    public class ClaimLectureResultRequest
    {
        public void Send(string letterID, Action<ClaimLectureResultResponseData> successAction, Action<long> errorAction)
        {
            // Built with new, then given the letter id that the server needs to find the lecture.
            ClaimLectureResultRequestData request = new ClaimLectureResultRequestData();
            request.LetterID = letterID;

            string jsonText = JsonConvert.SerializeObject(request);

            AWSClient.GetInstance().ExecuteLambda("claimLectureResult", jsonText, (int statusCode, string resultText) => {
                if (statusCode == 200) {
                    var data = JsonConvert.DeserializeObject<ClaimLectureResultResponseData>(resultText);
                    successAction(data);
                } else {
                    UnityEngine.Debug.Log($"/claimLectureResult error={statusCode}");
                    errorAction(statusCode);    
                }
            });
        }
    }
}
