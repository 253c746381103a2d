/*
 * Buttonless tutorial step that unlocks the deal-failed tooltip when shown and then branches on
 * the pending decision update. A start-assignment update leads to the councillor travel step. A
 * pick-location update that involves a non-player character leads to the normal travel step.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class ChooseCharacterMessage : TutorialMessage
{
    public ChooseCharacterMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.ChooseCharacter")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.UnlockDealFailedTooltip);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.DecideActionUpdate)
        {
            if (GameManager.UpdatePanelsManager.PendingUpdate.Name == "Assignment.StartAssignmentUpdate")
            {
                GameManager.TutorialDisplayManager.ShowMessage<TravelCouncillorMessage>();
            }
            else if (GameManager.UpdatePanelsManager.PendingUpdate.Name == "Assignment.PickLocationDecisionUpdate")
            {
                foreach (CharacterView cv in GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList)
                {
                    // ShowMessage is called once for each non-player character in the list, so a
                    // list with two such characters calls it twice.
                    if (!cv.IsPlayerCharacter)
                    {
                        GameManager.TutorialDisplayManager.ShowMessage<TravelNormalMessage>();
                    }
                }
            }
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // The star system text comes from the pending update's location at the time the text is
        // built.
        textDict["StarSystem"] = GameManager.UpdatePanelsManager.PendingUpdate.Location;
    }
}
