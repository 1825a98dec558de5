/*
 * Posts a reply to a letter to the "replyLetter" Lambda, with background, avatar and comment
 * values chosen by the caller, and reports back through successAction on status 200 or errorAction
 * otherwise.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class ReplyLetterRequest
    {
        public ReplyLetterRequest()
        {
        }

        public void Send(string letterID, int bg, int avatar, string[] comments, Action<ReplyLetterResponseData> successAction, Action<long> errorAction)
        {
            ReplyLetterRequestData data;
            data.LetterID = letterID;
            data.Comments = comments;
            data.BG = bg;
            // The sender name is not a parameter: it is read from UserModel.FullNickname at the
            // moment Send runs, so a nickname change takes effect on the next reply.
            data.OjisanName = ModelManager.GetData<UserModel>().FullNickname;
            data.Avatar = avatar;
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "replyLetter",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        ReplyLetterResponseData response
                            = JsonConvert.DeserializeObject<ReplyLetterResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/replyLetter error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
