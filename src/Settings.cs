/*
 * Exposes player preferences as static properties, each reading and writing one key in Unity's
 * PlayerPrefs store and returning a default when that key is absent. Booleans are stored as the
 * integers 1 or 0, and enums as their integer values, so any stored integer other than 1 reads
 * back as false. Enum getters cast whatever number is stored without checking it. Reset clears
 * every key, then restores a couple of flags and the UI scale.
 */
using Telmetra.StarDynasties.Engine;
using System;
using UnityEngine;

internal static class Settings
{
    /// <summary>
    /// These enums are saved by their integer values, so reordering or inserting members changes
    /// what already saved preferences mean.
    /// </summary>
    public enum ActionConfirmationSetting { ConfirmNone, ConfirmHarsh, ConfirmAll}
    public enum AutoFocusOnDecisionsSetting { Off, OnlyInStoryMode, On}
    public enum UITypeSetting { Standard, Prototype}

    public static bool IsFirstEverLoad
    {
        // Defaults to true when the key was never written, so a fresh install counts as a first
        // load until something sets the flag to false.
        get => PlayerPrefs.GetInt("FirstTimeLoad", 1) == 1;
        set => PlayerPrefs.SetInt("FirstTimeLoad", value ? 1 : 0);
    }

    public static bool HasSeenCurrentReleaseNotes
    {
        // The key includes Main.Version, so each new version starts unseen (default 0) while the
        // keys written by earlier versions stay in the store.
        get => PlayerPrefs.GetInt("ReleaseNotes_" + Main.Version + "_Seen", 0) == 1;
        set => PlayerPrefs.SetInt("ReleaseNotes_" + Main.Version + "_Seen", value ? 1 : 0);
    }

    public static bool NewGame_StoryMode
    {
        // Stored 1 means story mode; a missing key reads as 0, which is false.
        get => PlayerPrefs.GetInt("LastGameMode", 0) == 1;
        set => PlayerPrefs.SetInt("LastGameMode", value ? 1 : 0);
    }

    public static Difficulty NewGame_Difficulty
    {
        // A missing key yields the Difficulty member whose value is 0; an out-of-range stored
        // number is cast without a check.
        get => (Difficulty)PlayerPrefs.GetInt("Difficulty", 0);
        set => PlayerPrefs.SetInt("Difficulty", (int)value);
    }

    public static bool NewGame_ShowAdvisorTutorial
    {
        get => true;
        set => PlayerPrefs.SetInt("AdvisorTutorial", value ? 1 : 0);
    }

    public static bool IsUIScaleDefaultSet
    {
        get => PlayerPrefs.GetInt("IsUIScaleDefaultSet", 0) == 1;
        set => PlayerPrefs.SetInt("IsUIScaleDefaultSet", value ? 1 : 0);
    }

    public static float UI_Scale
    {
        get => PlayerPrefs.GetFloat("ScaleMultiplier", 1.0f);
        set => PlayerPrefs.SetFloat("ScaleMultiplier", value);
    }

    public static float Audio_MusicVolume
    {
        get => PlayerPrefs.GetFloat("AudioManager.MusicVolume", 1.0f);
        set => PlayerPrefs.SetFloat("AudioManager.MusicVolume", value);
    }

    public static float Audio_EffectsVolume
    {
        get => PlayerPrefs.GetFloat("AudioManager.EffectsVolume", 1.0f);
        set => PlayerPrefs.SetFloat("AudioManager.EffectsVolume", value);
    }

    public static AutoFocusOnDecisionsSetting AutoFocusOnDecisions
    {
        // The default is passed as an integer because PlayerPrefs holds only ints; with no key
        // this returns OnlyInStoryMode.
        get => (AutoFocusOnDecisionsSetting)PlayerPrefs.GetInt("AutoFocusOnDecisions", (int)AutoFocusOnDecisionsSetting.OnlyInStoryMode);
        set => PlayerPrefs.SetInt("AutoFocusOnDecisions", (int)value);
    }

    public static ActionConfirmationSetting ActionConfirmation
    {
        get => ActionConfirmationSetting.ConfirmNone;
        set => PlayerPrefs.SetInt("AreYouSure", (int)value);
    }

    public static int AutosaveFrequency
    {
        // Raw integer with a default of 1; no range is enforced here.
        get => PlayerPrefs.GetInt("AutosaveFrequency", 1);
        set => PlayerPrefs.SetInt("AutosaveFrequency", value);
    }

    public static bool ShowHelpTooltips
    {
        get => PlayerPrefs.GetInt("ShowHelpTooltips", 1) == 1;
        set => PlayerPrefs.SetInt("ShowHelpTooltips", value ? 1 : 0);
    }

    public static bool TurnLog_HideYours
    {
        // All three turn log filters default to 1, so they read as true until the player turns
        // them off.
        get => PlayerPrefs.GetInt("TurnLog.ToggleHideYours", 1) == 1;
        set => PlayerPrefs.SetInt("TurnLog.ToggleHideYours", value ? 1 : 0);
    }

    public static bool TurnLog_HideAlreadyShown
    {
        get => PlayerPrefs.GetInt("TurnLog.ToggleHideAlreadyPopped", 1) == 1;
        set => PlayerPrefs.SetInt("TurnLog.ToggleHideAlreadyPopped", value ? 1 : 0);
    }

    public static bool TurnLog_HideTrivial
    {
        get => PlayerPrefs.GetInt("TurnLog.ToggleHideTrivial", 1) == 1;
        set => PlayerPrefs.SetInt("TurnLog.ToggleHideTrivial", value ? 1 : 0);
    }

    public static bool IsShowingLinksInChoices
    {
        get => PlayerPrefs.GetInt("Settings.IsShowingLinksInChoices", 1) == 1;
        set => PlayerPrefs.SetInt("Settings.IsShowingLinksInChoices", value ? 1 : 0);
    }

    public static bool MouseOnlyPanning
    {
        get => PlayerPrefs.GetInt("Settings.MouseOnlyPanning", 0) == 1;
        set => PlayerPrefs.SetInt("Settings.MouseOnlyPanning", value ? 1 : 0);
    }

    public static bool IsDevToolsEnabled
    {
        // Both FeatureToggles.DevTools and the stored flag must be true; while the toggle is off
        // the getter reads false whatever was stored.
        get => FeatureToggles.DevTools && PlayerPrefs.GetInt("IsDevToolsEnabled", 0) == 1;
        set
        {
            // Writes are dropped while the toggle is off, so the stored flag keeps its earlier
            // value.
            if (FeatureToggles.DevTools)
            {
                PlayerPrefs.SetInt("IsDevToolsEnabled", value ? 1 : 0);
            }
        }
    }

    public static bool IsDevToolsShowingInternal
    {
        get => false;
        set => PlayerPrefs.SetInt("IsDevToolsShowingInternal", value ? 1 : 0);
    }

    public static bool Prototyping_NewEventSystem
    {
        get => true;
    }

    public static bool Prototyping_NewEventSystem_TallWindow
    {
        get => true;
    }

    public static bool Prototyping_NewEventSystem_SideEvent
    {
        get => PlayerPrefs.GetInt("IsUpdateModeLocked", 0) == 1;
        set => PlayerPrefs.SetInt("IsUpdateModeLocked", value ? 1 : 0);
    }

    public static UITypeSetting UIType
    {
        get => UITypeSetting.Prototype;
    }

    public static bool IsSlowMapMove
    {
        get => PlayerPrefs.GetInt("IsSlowMapMove", 0) == 1;
        set => PlayerPrefs.SetInt("IsSlowMapMove", value ? 1 : 0);
    }

    public static int NumTimesPopupsNoticeShown
    {
        get => PlayerPrefs.GetInt("NumTimesPopupsNoticeShown", 0);
        set => PlayerPrefs.SetInt("NumTimesPopupsNoticeShown", value);
    }

    public static bool DoNotShowPopupsSettingsNoticeAgain
    {
        get => PlayerPrefs.GetInt("DoNotShowPopupsSettingsNoticeAgain", 0) == 1;
        set => PlayerPrefs.SetInt("DoNotShowPopupsSettingsNoticeAgain", value ? 1 : 0);
    }

    public static int Popups_OverallImportanceModifier
    {
        // The stored key name ends in Level while the property says Modifier; renaming either one
        // would orphan values already saved.
        get { return PlayerPrefs.GetInt("Popups_OverallImportanceLevel", 0);  }
        set { PlayerPrefs.SetInt("Popups_OverallImportanceLevel", value); }
    }

    public static int Popups_HouseMembersImportanceModifier
    {
        get => PlayerPrefs.GetInt("Popups_HouseMembersImportanceModifier", 0);
        set => PlayerPrefs.SetInt("Popups_HouseMembersImportanceModifier", value);
    }

    public static int Popups_KinImportanceModifier
    {
        get => PlayerPrefs.GetInt("Popups_KinImportanceModifier", 0);
        set => PlayerPrefs.SetInt("Popups_KinImportanceModifier", value);
    }

    public static bool Popups_SettingsSetAtLeastOnce
    {
        get => PlayerPrefs.GetInt("Popups_SettingsSetAtLeastOnce", 0) == 1;
        set => PlayerPrefs.SetInt("Popups_SettingsSetAtLeastOnce", value ? 1 : 0);
    }

    public static void Reset()
    {
        // Removes every PlayerPrefs key, including any written outside this class.
        PlayerPrefs.DeleteAll();
        // If Left Shift is held, the next two writes are skipped, so first load reads true and the
        // release notes read unseen, as they would on a fresh install.
        if (!Input.GetKey(KeyCode.LeftShift))
        {
            IsFirstEverLoad = false;
            HasSeenCurrentReleaseNotes = true;
        }
        // Called after DeleteAll, so anything it writes is not wiped by that call.
        MainManager.UIScaleManager.ResetToDefault();
    }
}
