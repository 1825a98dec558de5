// Stand-in for Firebase (Firebase, Firebase.Analytics, Firebase.Messaging, Firebase.Extensions): the
// dependency check, Analytics events, the Messaging token and main-thread continuations. A plain
// stand-in: no Firebase service is reached; events are printed and the device token is made up once
// and kept in device storage.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public static class FirebaseApp
    {
        /// <summary>Google Play services are always there on the stand-in device.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => LogEvent(name, new Parameter[0]);

        public static void LogEvent(string name, params Parameter[] parameters)
            => Debug.Log("Analytics: " + string.Join(" ", new[] { name }.Concat(parameters.Select(p => p.name + "=" + p.value))));
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        internal TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> handlers;
        static bool raised;

        /// <summary>Raised once, on the frame after the first subscriber adds itself, with the
        /// device's token.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                handlers += value;
                if (raised) return;
                raised = true;
                Engine.Post(() => handlers?.Invoke(null, new TokenReceivedEventArgs(DeviceToken())));
            }
            remove => handlers -= value;
        }

        /// <summary>The device's token, the one TokenReceived gives.</summary>
        public static Task<string> GetTokenAsync() => Task.FromResult(DeviceToken());

        /// <summary>The token kept in device storage (file firebase_token), made on first use.</summary>
        static string DeviceToken()
        {
            var path = Path.Combine(Application.persistentDataPath, "firebase_token");
            if (File.Exists(path)) return File.ReadAllText(path).Trim();
            string Random(int bytes) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var token = Random(8) + ":APA91b" + Random(96);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, token);
            Debug.Log("Firebase Messaging: new device token kept in " + path);
            return token;
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the main thread, on the frame after the task ends.</summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => Engine.Post(() =>
            {
                continuation(t);
                done.SetResult(true);
            }));
            return done.Task;
        }
    }
}
