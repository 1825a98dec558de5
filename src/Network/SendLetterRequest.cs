/*
 * Sends a new letter (nickname, message and paper number) to the Lambda named "writeLetter"; on
 * status 200 the body becomes SendLetterResponseData for successAction, and any other status is
 * logged and passed to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class SendLetterRequest
    {
        public SendLetterRequest()
        {

        }

        public void Send(string nickname, string message, int paper, Action<SendLetterResponseData> successAction, Action<long> errorAction)
        {
            SendLetterRequestData data;
            data.Paper = paper;
            data.Nickname = nickname;
            data.Message = message;

            // Every field of the payload struct is set above; C# will not serialize the local
            // otherwise, so a new field must be assigned here as well.
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "writeLetter",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        SendLetterResponseData response
                            = JsonConvert.DeserializeObject<SendLetterResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/writeLetter error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
