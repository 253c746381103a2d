/*
 * Top-right tutorial step chained from the right-click step that focuses the player character and
 * outlines on-screen regions. The outlines are redrawn on every entity focus change, so the second
 * rectangle appears only while a character view is the left entity.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class ActionsTabMessage : TutorialMessage
{
    public ActionsTabMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.ActionsTab")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ChainedFromMessageType = typeof(RightClickMessage);
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        AudioHelper.ButtonClick();
        UpdateAnnotations();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.EntityFocusChanged)
        {
            UpdateAnnotations();
        }
    }

    private void UpdateAnnotations()
    {
        // Clearing first stops repeated focus events from stacking rectangles. The first rectangle
        // starts 250 units left of the scaled screen width, so it follows the screen's right edge.
        GameManager.TutorialDisplayManager.ClearAnnotations();
        GameManager.TutorialDisplayManager.ShowRectangle(new Rect(MainManager.UIScaleManager.ScaledScreenWidth - 250, 4, 132, 44));
        if (GameManager.EntityViewManager.LeftEntity is CharacterView)
        {
            GameManager.TutorialDisplayManager.ShowRectangle(new Rect(300, MainManager.UIScaleManager.ScaledScreenHeight - 318, 100, 50));
        }
    }
}
