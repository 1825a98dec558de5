/*
 * Sends feedback to the "giveFeedback" Lambda, identified by letterID, letterUserID and
 * lecturerUserID; the reply arrives later through successAction on status 200 or errorAction
 * otherwise.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class GiveFeedbackRequest
    {
        public GiveFeedbackRequest()
        {
        }
        
        public void Send(string letterUserID, string lecturerUserID, string letterID, FeedbackType feedbackType, 
            Action<GiveFeedbackResponseData> successAction, Action<long> errorAction)
        {
            GiveFeedbackRequestData data;
            data.LetterID = letterID;
            data.LetterUserID = letterUserID;
            data.LecturerUserID = lecturerUserID;
            // The enum is sent as its integer value, so renumbering FeedbackType members changes
            // what the server receives.
            data.FeedbackType = (int)feedbackType;

            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "giveFeedback",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        GiveFeedbackResponseData response
                            = JsonConvert.DeserializeObject<GiveFeedbackResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/giveFeedback error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
