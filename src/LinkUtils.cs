/*
 * Opens external pages through Application.OpenURL: store pages built from fixed publisher and app
 * ids, a social profile, arbitrary links and a prefilled support mail. The store helpers branch on
 * Android and iPhone only, so in the editor and on other platforms they open nothing.
 */
using UnityEngine;

public class LinkUtils
{
    const string AND_PUBLISHER_ID = "Sample+Games"; // Your developer_id of you Andorid Market Page
    const string IOS_PUBLISHER_NAME = "sample-publisher";
    const string IOS_PUBLISHER_ID = "YOUR_IOS_PUBLISHER_ID";
    public const string AndroidAppID = "YOUR_ANDROID_APP_ID";
    public const string IOSAppID = "YOUR_IOS_APP_ID";
 
    // Developer / Publisher Pages
    public static void OpenDeveloperPage()
    {
        if (Application.platform == RuntimePlatform.Android)
            Application.OpenURL("market://search?q=pub:" + AND_PUBLISHER_ID);
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.OpenURL("itms://itunes.apple.com/artist/" + IOS_PUBLISHER_NAME + "/id" + IOS_PUBLISHER_ID + "?uo=4");
    }
 
    public static void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/sample_account");
    }
    
    public static void OpenLink(string url)
    {
        Application.OpenURL(url);
    }
 
    // App Pages
    public static void OpenAppPage(string iosID, string androidID, string iosURL, string androidURL)
    {
        // An explicit URL for the running platform wins. Otherwise a store URL is built from the
        // id, and nothing opens when both are empty.
        if (Application.platform == RuntimePlatform.Android)
        {
            if(!string.IsNullOrEmpty(androidURL))
                Application.OpenURL(androidURL);
            else if(!string.IsNullOrEmpty(androidID))
                Application.OpenURL("market://details?id=" + androidID);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(!string.IsNullOrEmpty(iosURL))
                Application.OpenURL(iosURL);
            else if (!string.IsNullOrEmpty(iosID))
                Application.OpenURL("itms-apps://itunes.apple.com/app/id" + iosID);
        }
    }
 
    // Small Helper to open our own App Page
    public static void OpenOwnAppPage()
    {
        // Empty URLs force the id-based store address for this app.
        OpenAppPage(IOSAppID, AndroidAppID, string.Empty, string.Empty);
    }
 
    // Open Review Page
    public static void OpenReviewPage()
    {
        // Android only; other platforms do nothing.
        if (Application.platform == RuntimePlatform.Android)
            Application.OpenURL("market://details?id="+AndroidAppID);
    }
 
    public static void OpenMail( string subject, string body )
    {
        string[] mailTo = {"support@sample.example"};
        // Subject and body are escaped separately and joined as mailto query parameters.
        Application.OpenURL( "mailto:" + string.Join(",",mailTo) + "?subject=" + EscapeURL(subject) + "&body=" + EscapeURL(body));
    }
 
    static string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }
}
