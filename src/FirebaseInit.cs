using Firebase;
using System;
using UnityEngine;

public class FirebaseInit : MonoBehaviour
{
    public static bool IsFirebaseInitialized = false;

    void Start()
    {
        // ContinueWith may run off the main thread, so only the static flag is set there. Until it
        // becomes true, Analytics.LogEvent drops every event.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                IsFirebaseInitialized = true;
            }
            else
            {
                Debug.LogError(System.String.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }
}
