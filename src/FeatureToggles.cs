/// <summary>
/// Which features this build offers. Every feature the menus offer is on; the demo's tutorial
/// texts are off. Read-only fields rather than constants, so the branches they guard still
/// compile as reachable.
/// </summary>
internal static class FeatureToggles
{
    public static readonly bool UseSteam = true;
    public static readonly bool SaveGame = true;
    public static readonly bool ContinueGame = true;
    public static readonly bool NewGame = true;
    public static readonly bool LoadGame = true;
    public static readonly bool CanChangeLanguage = true;
    public static readonly bool CanLoadMods = true;
    public static readonly bool DevTools = true;
    public static readonly bool ChooseColorPalette = true;
    public static readonly bool UnlockAchievements = true;
    public static readonly bool ShowDemoTutorialMessages = false;
}
