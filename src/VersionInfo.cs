/*
 * Shows the app version and build once per run. When online, it compares the installed version
 * with the one scraped from the app's Google Play page and offers an update dialog if the store
 * version is newer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class VersionInfo : MonoBehaviour
{
	public Text version;
    string packagename = string.Empty;

    /// <summary>
    /// The flag is static, so every instance shares it: each later Start blanks its label instead
    /// of loading again.
    /// </summary>
    static bool HasRun = false;
	void Start () 
	{
        if (HasRun)
        {
            version.text = string.Empty;
            return;
        }

        HasRun = true;

        AndroidAppInfoLoader.ActionPacakgeInfoLoaded += OnPackageInfoLoaded;
        SA_Singleton<AndroidAppInfoLoader>.Instance.LoadPackageInfo();
	}

    private void OnPackageInfoLoaded(PackageAppInfo info)
    {
        Debug.Log("Loaded info");
        // Unsubscribing here makes the handler run only once.
        AndroidAppInfoLoader.ActionPacakgeInfoLoaded -= OnPackageInfoLoaded;
        //success
        packagename = info.packageName;
        version.text = "v" + info.versionName + " build " + info.versionCode;
        if(Application.internetReachability!=NetworkReachability.NotReachable)
            StartCoroutine(VersionCheck(new Version(info.versionName)));
    }

    IEnumerator VersionCheck(Version currentversion)
    {
            WWW playmarketsite = new WWW("https://play.google.com/store/apps/details?id=" + packagename);
            yield return playmarketsite;
            // The inner match finds softwareVersion followed by up to ten characters and a closing
            // div, and the outer one takes the first dotted number from it. When nothing matches,
            // the result is an empty string.
            string versionnumber = Regex.Match(Regex.Match(playmarketsite.text, @"softwareVersion.{1,10}</div>").Value, @"\d+(\.\d+)+").Value;

            Debug.Log("Current version is " + currentversion);
            Debug.Log("Available version is " + versionnumber);

            if (versionnumber.Length > 0)
            {
                // System.Version compares part by part, so 1.10 counts as newer than 1.9.
                if (new Version(versionnumber) > currentversion)
                {
                    Debug.Log("Update needed");
                    AndroidDialog dialog = AndroidDialog.Create("Update available", "Please update app via Google Play", "Update", "Cancel");
                    dialog.ActionComplete += onDialogClose;
                }
            }
            else
            {
                Debug.Log("Cannot parse version number " + Regex.Match(playmarketsite.text, @"softwareVersion.{1,10}</div>").Value);
            }
            playmarketsite.Dispose();
    }
    private void onDialogClose(AndroidDialogResult result)
    {
        // Only the YES result opens the store page.
        if (result == AndroidDialogResult.YES)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + packagename);
        }
    }
	
}
