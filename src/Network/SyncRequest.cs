/*
 * Asks the "sync" Lambda which categories to refresh through four flags plus a lecture ID, and
 * hands the parsed SyncResponseData to successAction on status 200 or the status code to
 * errorAction otherwise.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class SyncRequest
    {
        public SyncRequest()
        {
        }

        public void Send(bool syncMatchedLetter, bool syncMatchingLetter, bool syncNotification, bool dailyNews, string matchLectureID, Action<SyncResponseData> successAction, Action<long> errorAction)
        {
            SyncRequestData data;
            // Parameter and field names differ: syncMatchedLetter sets MatchLectures and
            // syncMatchingLetter sets MatchLetters, so callers must pass flags by these positions.
            data.MatchLectures = syncMatchedLetter;
            data.MatchLetters = syncMatchingLetter;
            data.Notification = syncNotification;
            data.MatchLectureID = matchLectureID;
            data.DailyNews = dailyNews;
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "sync",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        SyncResponseData response
                            = JsonConvert.DeserializeObject<SyncResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/sync error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
