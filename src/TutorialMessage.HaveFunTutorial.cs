/*
 * Ends the tutorial. SuggestionsMessage lifts the end-of-tutorial lock and points an arrow at the
 * suggestions panel. HaveFunMessage is chained after it. When shown, it unlocks every tutorial
 * lock and records the tutorial-ended Steam stat and achievement. On close, it marks itself seen
 * and enables the bottom-right toolbar windows.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;
using UnityEngine;

internal class HaveFunMessage : TutorialMessage
{
    /// <summary>
    /// The text key depends on the demo feature toggle, giving a separate closing text when that
    /// toggle is on.
    /// </summary>
    public HaveFunMessage(GameManager gameManager) : base(gameManager, FeatureToggles.ShowDemoTutorialMessages ? "HaveFunTutorial.HaveFun.Demo" : "HaveFunTutorial.HaveFun")
    {
        ChainedFromMessageType = typeof(SuggestionsMessage);
     }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.UnlockAll();
        GameManager.SetGamePopupImportanceSettings();
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TUTORIAL_ENDED, true);
        SteamManager.Wrapper.UnlockAchievement(SteamAchievementKey.TUTORIAL_ENDED);
    }

    public override void OnClose()
    {
        // Marking as seen happens on close, not on show, so a message that is shown but never
        // closed is not tracked here.
        GameManager.Game.TutorialStateManager.TrackSeen<HaveFunMessage>();
        GameManager.ActionManager.BottomRightToolbarController.EnableWindows();
    }
}

internal class SuggestionsMessage : TutorialMessage
{
    public SuggestionsMessage(GameManager gameManager) : base(gameManager, "HaveFunTutorial.Suggestions")
    {
        Alignment = CornerAlignment.BottomLeft;
        // The message's y is the suggestions panel's y plus the icon height plus 70, beyond the
        // arrow drawn in OnShow; for example panel y 20 and icon height 40 give y 130.
        Position = new Vector2(440, BottomLeftToolbarController.SuggestionsPanelPos.y + 70 + RevisedSuggestionPanelController.IconSize.y);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.END_OF_TUTORIAL);
        // The arrow runs at the icon's horizontal centre, from panel y + icon height + 60 to panel
        // y + icon height + 10; with the panel at (100, 20) and a 40 by 40 icon it goes from (120,
        // 120) to (120, 70).
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.SuggestionsPanelPos.x + RevisedSuggestionPanelController.IconSize.x * 0.5f, BottomLeftToolbarController.SuggestionsPanelPos.y + 60 + RevisedSuggestionPanelController.IconSize.y), new Vector2(BottomLeftToolbarController.SuggestionsPanelPos.x + RevisedSuggestionPanelController.IconSize.x * 0.5f, BottomLeftToolbarController.SuggestionsPanelPos.y + 10 + RevisedSuggestionPanelController.IconSize.y));
    }
}
