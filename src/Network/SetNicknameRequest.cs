/*
 * Submits a nickname to the "setNickname" Lambda and returns asynchronously: status 200 yields
 * SetNicknameResponseData for successAction, any other status is logged and given to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class SetNicknameRequest
    {
        public SetNicknameRequest()
        {
        }
        
        public void Send(string nickname, Action<SetNicknameResponseData> successAction, Action<long> errorAction)
        {
            SetNicknameRequestData data;
            // Sent as given; UserModel is not updated here, so any local nickname change is up to
            // the success handler.
            data.Nickname = nickname;

            string json = JsonConvert.SerializeObject(data);
            AWSClient.GetInstance().ExecuteLambda(
                "setNickname",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        SetNicknameResponseData response
                            = JsonConvert.DeserializeObject<SetNicknameResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/SetNickname error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
