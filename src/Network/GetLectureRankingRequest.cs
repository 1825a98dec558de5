/*
 * Requests a lecture ranking for one TimeType from the "getLectureRanking" Lambda; a 200 reply is
 * parsed into GetLectureRankingResponseData for successAction, any other status goes to
 * errorAction.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class GetLectureRankingRequest
    {
        public GetLectureRankingRequest()
        {
        }
         
        public void Send(TimeType timeType, Action<GetLectureRankingResponseData> successAction, Action<long> errorAction)
        {
            GetLectureRankingRequestData data;
            // The enum's integer value indexes Const.TimeTypes, so the enum members and that array
            // must stay in the same order; a value past the array end throws here before anything
            // is sent.
            data.TimeType = Const.TimeTypes[(int)timeType];

            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "getLectureRanking",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        GetLectureRankingResponseData response
                            = JsonConvert.DeserializeObject<GetLectureRankingResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/getLectureRanking error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
