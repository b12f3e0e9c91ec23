// Stand-in for the sign-in and sharing plug-in: Init calls back, Login signs in and calls
// back, Feed prints the post.
using System;
using System.Collections.Generic;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult {
}

public static class FB {
    public static bool IsLoggedIn { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) {
        onInitComplete();
    }

    /// <summary>
    /// Login here always signs in at once and calls back with no dialog, unlike the SDK, where the
    /// user can refuse or cancel.
    /// </summary>
    public static void Login(string scope, FacebookDelegate callback) {
        IsLoggedIn = true;
        Console.WriteLine("facebook signed in");
        callback(new FBResult());
    }

    /// <summary>
    /// Feed here posts nothing and never calls the callback, unlike the SDK, which calls back once
    /// the share dialog closes.
    /// </summary>
    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
            string picture, string mediaSource, string actionName, string actionLink, string reference,
            Dictionary<string, string[]> properties, FacebookDelegate callback) {
        Console.WriteLine("facebook post " + linkName + " " + linkDescription + " " + link);
    }
}
