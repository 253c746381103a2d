/*
 * Character-introduction step chained from the traits step that focuses the player character and
 * points a short horizontal arrow. The arrow is redrawn on each focus change and is kept only
 * while the player character is the left entity.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class SkillsMessage : TutorialMessage
{
    public SkillsMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.Skills")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440f, -150f);
        ChainedFromMessageType = typeof(TraitsMessage);
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        // The arrow runs from x 430 to 400 at a y of the scaled screen height minus 248, so it
        // tracks the screen height; the traits step uses 208 instead.
        GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(430, MainManager.UIScaleManager.ScaledScreenHeight - 248), new Vector2(400, MainManager.UIScaleManager.ScaledScreenHeight - 248));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.EntityFocusChanged)
        {
            // Annotations are cleared on every focus change, so the arrow disappears while another
            // entity is focused and comes back when the player character is refocused.
            GameManager.TutorialDisplayManager.ClearAnnotations();
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(430, MainManager.UIScaleManager.ScaledScreenHeight - 248), new Vector2(400, MainManager.UIScaleManager.ScaledScreenHeight - 248));
            }
        }
    }
}
