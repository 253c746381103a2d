/*
 * Character-introduction step chained from the character-panel step that focuses the player
 * character and draws a short horizontal arrow. The arrow is cleared and redrawn on each focus
 * change, so it shows only while the player character is the left entity. The message text
 * receives the player character in its text-ready form.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

internal class TraitsMessage : TutorialMessage
{
    public TraitsMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.Traits")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440f, -150f);
        ChainedFromMessageType = typeof(CharacterPanelMessage);
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        // The arrow runs from x 430 to 400 at a y of the scaled screen height minus 208, so it
        // tracks the screen height; the skills step uses 248.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(430, MainManager.UIScaleManager.ScaledScreenHeight - 208),
                                                          new Vector2(400, MainManager.UIScaleManager.ScaledScreenHeight - 208));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.EntityFocusChanged)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(430, MainManager.UIScaleManager.ScaledScreenHeight - 208), new Vector2(400, MainManager.UIScaleManager.ScaledScreenHeight - 208));
            }
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["PC"] = GameManager.Game.GalaxyView.PlayerCharacter.CompatibleInTextFunctions;
    }
}
