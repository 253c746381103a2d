/// <summary>
/// Shortcuts for the sounds the interface plays.
/// </summary>
internal static class AudioHelper
{
    public static void ButtonClick()
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
    }
}
