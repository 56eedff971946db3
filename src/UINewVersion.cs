/*
 * Fills and wires the update prompt from values stored in DB. ForceUpdate greater than zero turns
 * it into a blocking screen: its message is localized, Cancel quits the app, and OK opens the
 * update URL and then quits. Otherwise the stored, gzip-compressed release notes are shown, Cancel
 * and OK close the pop-up, and OK also opens the URL. SetNewVersion must be called after the
 * window exists, because it looks up its controls every time it runs.
 */
using System;
using UnityEngine;

/// <summary>
/// UI new version.
/// </summary>
public class UINewVersion : UIWindow
{
    #region public

    // override  OnCreate
    public override void OnCreate()
    {
        base.OnCreate();
    }

    // override OnShow
    public override void OnShow()
    {
        base.OnShow();
    }


    // override OnUpdate
    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    // override OnCloseWindow
    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
    }

    public void SetNewVersion(int newVersion, int curVersion)
    {
        bool forceUpdate = DB.GetInt("ForceUpdate") > 0;


        if (forceUpdate)
        {
            this.GetChildComponent<UILabel>("MessageLabel").text = Localization.Get("VersionTooLow");
            this.GetChildComponent<UIButton>("CancelBtn").gameObject.SetActive(false);
        }
		else
        {
            // NewVersionContents is stored gzip-compressed, so it is decompressed before display.
            this.GetChildComponent<UILabel>("MessageLabel").text = ZipHelper.GZipDecompressString( DB.GetString("NewVersionContents") );
            this.GetChildComponent<UIButton>("CancelBtn").gameObject.SetActive(true);
        }

        // VersionCompare is a localized format string that takes the current version first and the
        // new version second, both passed through CapsConfig.GetVersionString.
        this.GetChildComponent<UILabel>("VersionLabel").text = string.Format(Localization.Get("VersionCompare"), CapsConfig.GetVersionString(curVersion), CapsConfig.GetVersionString(newVersion));

        AddChildComponentMouseClick("CancelBtn", () =>
        {
            // forceUpdate is captured by the closure, so the handler keeps the value read when
            // SetNewVersion ran.
            if (forceUpdate)
            {
                Application.Quit();
            }
            else
            {
                LoginState.Instance.ClosePopUpWindow();
            }
        });

        if (!forceUpdate)
        {
            // Stores the day of the year (1 to 366) for optional updates only; a forced prompt
            // does not record it.
            DB.SetInt("LastShowNewVersionDay", System.DateTime.Today.DayOfYear);
        }

        AddChildComponentMouseClick("OKBtn", () =>
        {
            if (!forceUpdate)
            {
                LoginState.Instance.ClosePopUpWindow();
                // Opening the URL is skipped when no NewVersionUrl key exists, but the pop-up
                // still closes.
                if (DB.HasKey("NewVersionUrl"))
                {
                    Application.OpenURL(DB.GetString("NewVersionUrl"));
                }
            }
            else
            {
                if (DB.HasKey("NewVersionUrl"))
                {
                    Application.OpenURL(DB.GetString("NewVersionUrl"));
                }
                // Quits even when no URL is stored.
                Application.Quit();
            }
        });
    }
    
    #endregion
}
