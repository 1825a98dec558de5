/*
 * Fetches one lecture by ID from the "getLecture" Lambda and returns it asynchronously: status 200
 * is parsed into GetLectureResponseData for successAction; any other status is logged and passed
 * to errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class GetLectureRequest
    {
        public GetLectureRequest()
        {
        }
        
        public void Send(string lectureID, Action<GetLectureResponseData> successAction, Action<long> errorAction)
        {
            GetLectureRequestData data;
            data.LectureID = lectureID;

            // The ID travels inside a JSON object built from GetLectureRequestData, not as a bare
            // string.
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "getLecture",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        GetLectureResponseData response
                            = JsonConvert.DeserializeObject<GetLectureResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/GetLecture error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
