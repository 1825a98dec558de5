/*
 * Asks the server action "callbird" about one letter. On 200 it passes the deserialized Result to
 * successAction; otherwise it passes the status to errorAction.
 */
using System;
using Newtonsoft.Json;

namespace Network
{
    public class CallBirdRequest
    {
        public void Send(string letterID, Action<CallBirdResponseData> successAction, Action<long> errorAction)
        {
            // A struct filled field by field; LetterID is its only value set here.
            CallBirdRequestData request;
            request.LetterID = letterID;


            string jsonText = JsonConvert.SerializeObject(request);

            AWSClient.GetInstance().ExecuteLambda("callbird", jsonText, (int statusCode, string resultText) => {
                if (statusCode == 200) {
                    var data = JsonConvert.DeserializeObject<CallBirdResponseData>(resultText);
                    successAction(data);
                } else {
                    UnityEngine.Debug.Log($"/CallBird error={statusCode}");
                    errorAction(statusCode);    
                }
            });
        }
    }
}
