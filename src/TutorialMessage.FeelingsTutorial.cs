/*
 * Two tutorial messages about characters' feelings. OpinionsMessage follows HappinessMessage in
 * the chain and outlines a fixed screen area. Its text names the player character's last listed
 * spouse. It hands over to OpinionDetailsMessage once the player character is on the left and that
 * spouse is the contrasted character. ReactionsMessage only sets its placement.
 */
using System.Linq;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class OpinionsMessage : TutorialMessage
{
    public OpinionsMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.Opinions")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        // With no button action set, the step onward is taken in OnTutorialEvent.
        ButtonAction = ButtonActions.None;
        ChainedFromMessageType = typeof(HappinessMessage);
    }

    public override void OnShow()
    {
        GameManager.TutorialDisplayManager.ShowRectangle(new Rect(4, 55, 63, 65));
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // Last() throws on an empty sequence, so the player character must have at least one
        // spouse when this text is built.
        textDict["Target"] = GameManager.Game.GalaxyView.PlayerCharacter.Spouses.Last().CompatibleInTextFunctions;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded || tutEvent == TutorialEvent.LastCharacterOpinionsOfViewChanged)
        {
            // Both conditions are checked again on each matching event, so the player may set them
            // up in either order.
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter && GameManager.Quickbar.ContrastedCharacter == GameManager.Game.GalaxyView.PlayerCharacter.Spouses.Last())
            {
                GameManager.TutorialDisplayManager.ShowMessage<OpinionDetailsMessage>();
            }
        }
    }
}

internal class ReactionsMessage : TutorialMessage
{
    public ReactionsMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.Reactions")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
     }

    public override void OnShow()
    {
    }
}
