// Stand-in for the Branch SDK (Branch links). A plain stand-in: no Branch service is reached.
// getShortURL makes a link whose query carries the object's custom metadata; initSession answers
// with the metadata of the link the app was opened with (Branch.OpenedWithLink, set by the host).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;

public enum ContentIndexMode { PUBLIC }

public class BranchContentMetadata
{
    readonly Dictionary<string, string> custom = new Dictionary<string, string>();
    public void AddCustomMetadata(string key, string value) => custom[key] = value;
    public Dictionary<string, string> GetCustomMetadata() => custom;
}

public class BranchUniversalObject
{
    public string canonicalIdentifier;
    public ContentIndexMode contentIndexMode;
    public BranchContentMetadata metadata = new BranchContentMetadata();
}

public class BranchLinkProperties
{
    public Dictionary<string, string> controlParams = new Dictionary<string, string>();
}

public static class Branch
{
    public delegate void BranchCallbackWithBranchUniversalObject(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error);
    public delegate void BranchCallbackWithUrl(string url, string error);

    const string LinkBase = "https://stand-in.app.link/";

    /// <summary>Setup member for the host (--link): the link the app was opened with; null when it
    /// was opened normally.</summary>
    public static string OpenedWithLink { get; set; }

    /// <summary>Answers on the next frame with the opened link's metadata (empty when none).</summary>
    public static void initSession(BranchCallbackWithBranchUniversalObject callback) => Engine.Post(() =>
    {
        var buo = new BranchUniversalObject();
        var props = new BranchLinkProperties();
        if (OpenedWithLink == null)
        {
            callback(buo, props, null);
            return;
        }
        if (!Uri.TryCreate(OpenedWithLink, UriKind.Absolute, out var uri))
        {
            callback(buo, props, "Not a link: " + OpenedWithLink);
            return;
        }
        foreach (var pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split('=', 2);
            buo.metadata.AddCustomMetadata(WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "");
        }
        Debug.Log($"Branch: session opened with {OpenedWithLink}");
        callback(buo, props, null);
    });

    /// <summary>Answers on the next frame with a link carrying the object's custom metadata, or an
    /// error when the device has no network.</summary>
    public static void getShortURL(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, BranchCallbackWithUrl callback) => Engine.Post(() =>
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(null, "Trouble reaching the Branch servers, please try again shortly.");
            return;
        }
        var query = string.Join("&", universalObject.metadata.GetCustomMetadata()
            .Select(kv => WebUtility.UrlEncode(kv.Key) + "=" + WebUtility.UrlEncode(kv.Value)));
        var url = LinkBase + "?" + query;
        Debug.Log("Branch: link made " + url);
        callback(url, null);
    });
}
