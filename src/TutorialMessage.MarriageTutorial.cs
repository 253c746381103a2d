/*
 * FamilyMessage focuses the player character, switches the left character panel to its Family
 * sub-panel and outlines a 50 by 50 area there. The outline is redrawn on CharacterAdded or
 * EntityFocusChanged, and only while the player character is on the left.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class FamilyMessage : TutorialMessage
{
    public FamilyMessage(GameManager gameManager) : base(gameManager, "MarriageTutorial.Family")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440, -300);
    }

    public override void OnShow()
    {
        // The cast after this focus expects the left panel to be a
        // RevisedCharacterPanelController; `as` gives null for any other panel type.
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        (GameManager.PanelManager.LeftPanelController as RevisedCharacterPanelController).SetSubPanel("Family");
        UpdateAnnotations();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded || tutEvent == TutorialEvent.EntityFocusChanged)
        {
            UpdateAnnotations();
        }
    }

    private void UpdateAnnotations()
    {
        // Clearing happens on every call, so the outline disappears whenever another entity is on
        // the left.
        GameManager.TutorialDisplayManager.ClearAnnotations();
        if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
        {
            // The box sits at x 37 and scaled screen height minus 318; with height 1080 that is y
            // 762.
            GameManager.TutorialDisplayManager.ShowRectangle(new Rect(37, MainManager.UIScaleManager.ScaledScreenHeight - 318, 50, 50));
        }
    }

}
