// Stand-in for the AWS SDK for Unity (namespace Amazon): a plain stand-in, no real AWS.
// Only the members the game calls. The backend behind it is the GameServer stand-in.
using System;
using System.Net;

namespace Amazon
{
    public static class UnityInitializer
    {
        /// <summary>The real SDK hooks its main-thread dispatcher here; the stand-in posts
        /// callbacks through the engine stand-in instead, so there is nothing to attach.</summary>
        public static void AttachToGameObject(UnityEngine.GameObject gameObject)
        {
        }
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption
        {
            UnityWebRequest,
        }

        public static HttpClientOption HttpClient { get; set; }
    }

    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USWest2 = new RegionEndpoint("us-west-2");

        public string SystemName { get; }

        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public override string ToString() => SystemName;
    }

    /// <summary>What the service clients share: the device's network switch and delivery of a
    /// callback on the next frame, on the main thread.</summary>
    internal static class Device
    {
        public static bool Offline =>
            UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable;

        public static WebException NoNetwork(string service) =>
            new WebException(service + ": the device has no network connection", WebExceptionStatus.ConnectFailure);

        public static void NextFrame(Action action) => UnityEngine.Engine.Post(action);
    }
}
