/*
 * Writes a CSV log, Log.csv under persistent data, from Unity's log callback. It starts with a
 * blank row and a row holding the time, the bundled version text and device info. On the first
 * exception, assert, error or warning it closes the file and shows a localized Android dialog.
 * Choosing YES reads the file back into a mail body, opens a support mail and quits.
 */
using System;
using System.IO;
using I2.Loc;
using UnityEngine;

public class ErrorLogger : Singleton<ErrorLogger>
{
    private const string quote = "\"";
    private const string separator = "\",\"";
    private const string lineEnding = "<br /> \r\n";
    private const string mailto = "support@game-studio.example";

    private StreamWriter SW;
    private string sender;

    protected override void InitOnAwake()
    {
        SW = new StreamWriter(Application.persistentDataPath + "/Log.csv");
        WriteLog(string.Empty, string.Empty, string.Empty, string.Empty);
        WriteLog(DateTime.Now.ToString(), (Resources.Load("ZD2/version") as TextAsset).text,
            SystemInfo.deviceType.ToString(), SystemInfo.deviceModel + " " + SystemInfo.operatingSystem);
        Application.logMessageReceived += HandleLog;
    }

    private void OnDestroy()
    {
        if (SW != null)
            SW.Close();

        Application.logMessageReceived -= HandleLog;
    }

    private bool HasError = false;
    private bool Sended = false;

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Once the first error has raised the dialog, every later message is ignored. Messages
        // containing "listener" or "GI output" are always skipped.
        if (HasError && Sended || (logString.Contains("listener") || logString.Contains("GI output")))
            return;

        if (type == LogType.Exception || type == LogType.Assert)
        {
            stackTrace = string.Empty;
            if (logString.Contains("color"))
            {
                // Exception text containing "color" is split at its first space: the part before
                // becomes the source column, the rest the message.
                sender = logString.Substring(0, logString.IndexOf(" "));
                logString = logString.Substring(logString.IndexOf(" ") + 1);
            }
            else
            {
                sender = string.Empty;
            }
            HasError = true;
        }
        else if (type == LogType.Error || type == LogType.Warning || type == LogType.Log)
        {
            // Messages containing "[EGL]" or "GLSL" keep the previous sender and HasError, but are
            // still written below.
            if (!logString.Contains("[EGL]") && !logString.Contains("GLSL"))
            {
                sender = type.ToString();
                HasError = type != LogType.Log;
            }
        }

        WriteLog(DateTime.Now.ToString(), sender, logString, stackTrace);
        if (HasError && !Sended)
        {
            Sended = true;
            // The writer is closed before SendLog reads the file back.
            SW.Close();

            string error, message, positive, negative;
            LocalizationManager.TryGetTermTranslation("Error", out error);
            LocalizationManager.TryGetTermTranslation("SendLog", out message);
            LocalizationManager.TryGetTermTranslation("Send", out positive);
            LocalizationManager.TryGetTermTranslation("Cancel", out negative);

            AndroidDialog act = AndroidDialog.Create(error, message, positive, negative);
            act.ActionComplete += onDialogClose;
        }
    }

    void onDialogClose(AndroidDialogResult result)
    {
        if (result == AndroidDialogResult.YES)
        {
            SendLog();
        }
    }

    public void SendLog()
    {
        string[] lines = File.ReadAllLines(Application.persistentDataPath + "/Log.csv");
        string body = "I have an Error - see my log below:<br /> \r\n<br /> \r\n";

        foreach (string line in lines)
        {
            // Each CSV line becomes an HTML line break in the mail body.
            body += line + lineEnding;
        }

        AndroidSocialGate.SendMail("Error report", body, "Error report", mailto, null);
        Application.Quit();
    }

    private void WriteLog(string time, string source, string message, string stackTrace)
    {
        // Each row holds four quoted fields: time, source, message and stack trace.
        SW.WriteLine(quote + time + separator + source + separator + message + separator + stackTrace + quote);
    }
}
