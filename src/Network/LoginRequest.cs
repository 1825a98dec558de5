/*
 * Calls the "login" Lambda with an empty request body and hands the parsed LoginResponseData to
 * successAction on status 200, or the logged status code to errorAction otherwise.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class LoginRequest
    {
        public LoginRequest()
        {
        }
        
        public void Send(Action<LoginResponseData> successAction, Action<long> errorAction)
        {
            // Never assigned: this compiles only while LoginRequestData has no instance fields, so
            // the JSON body carries no request values.
            LoginRequestData data;

            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "login",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        LoginResponseData response
                            = JsonConvert.DeserializeObject<LoginResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/Login error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
