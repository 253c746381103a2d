/*
 * Buttonless tutorial step chained from the war-actions step that pans the map camera to the
 * stored assignment star system and unlocks assignments. It moves on to the choose-character step
 * once the pending decision update is the assign-character one.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class AssignmentsMessage : TutorialMessage
{
    public AssignmentsMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.Assignments")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ButtonAction = ButtonActions.None;
        ChainedFromMessageType = typeof(WarActionsMessage);
    }

    public override void OnShow()
    {
        // The AssignmentStarSystem data is read as a StarSystemView. Only its x and y are kept,
        // and z is fixed at -500 for the camera target.
        var wtfPosition = (GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.AssignmentStarSystem) as StarSystemView).GetPosition();
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(wtfPosition.x, wtfPosition.y, -500f), 0.5f);
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.BeginAssignments);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Any other decision update is ignored, so this step waits until the assign-character
        // decision is pending.
        if (tutEvent == TutorialEvent.DecideActionUpdate &&
            GameManager.UpdatePanelsManager.PendingUpdate.Name == "Assignment.AssignCharacterDecisionUpdate")
        {
            GameManager.TutorialDisplayManager.ShowMessage<ChooseCharacterMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["StarSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.AssignmentStarSystem);
    }
}
