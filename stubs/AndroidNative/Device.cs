// Stand-in for the Android Native plug-in's device calls: native dialogs and messages (printed, answered
// by the host), the mail intent (printed) and the package info (from settings the host can set).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidDialogResult
{
    YES,
    NO,
    CLOSED
}

public class AndroidMessage
{
    /// <summary>Every dialog and message shown since the last Engine.Clear.</summary>
    public static readonly List<AndroidMessage> Shown = new List<AndroidMessage>();

    public string title;
    public string message;

    static AndroidMessage()
    {
        Engine.Cleared += Shown.Clear;
    }

    protected static T Show<T>(T popup, string title, string message) where T : AndroidMessage
    {
        popup.title = title;
        popup.message = message;
        Shown.Add(popup);
        Console.WriteLine("[" + typeof(T).Name + "] " + title + ": " + message);
        return popup;
    }

    public static AndroidMessage Create(string title, string message) { return Show(new AndroidMessage(), title, message); }
}

public class AndroidDialog : AndroidMessage
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static new AndroidDialog Create(string title, string message) { return Create(title, message, "Yes", "No"); }

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        return Show(new AndroidDialog(), title, message + " [" + yes + "/" + no + "]");
    }

    /// <summary>The user's answer, given by the host.</summary>
    public void Answer(AndroidDialogResult result)
    {
        if (ActionComplete != null) ActionComplete(result);
    }
}

public static class AndroidSocialGate
{
    public static string LastMail;

    public static void SendMail(string chooserTitle, string body, string subject, string recipients, object attachment)
    {
        LastMail = "To: " + recipients + "\nSubject: " + subject + "\n" + body;
        Console.WriteLine("[" + chooserTitle + "] " + LastMail);
    }
}

public class SA_Singleton<T> where T : new()
{
    public static readonly T Instance = new T();
}

public class PackageAppInfo
{
    public string packageName;
    public string versionName;
    public string versionCode;
}

public class AndroidAppInfoLoader
{
    /// <summary>This package's identity, as the host sets it.</summary>
    public static PackageAppInfo Package = new PackageAppInfo { packageName = "com.gamestudio.zombies", versionName = "1.0", versionCode = "1" };

    public static event Action<PackageAppInfo> ActionPacakgeInfoLoaded;

    static AndroidAppInfoLoader()
    {
        Engine.Cleared += () => ActionPacakgeInfoLoaded = null;
    }

    public void LoadPackageInfo()
    {
        if (ActionPacakgeInfoLoaded != null) ActionPacakgeInfoLoaded(Package);
    }
}
