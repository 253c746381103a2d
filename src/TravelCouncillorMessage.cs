/*
 * Buttonless step reached from the choose-character step on a start-assignment update. It waits
 * for any decision update to finish, then moves on to the active-assignments step.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class TravelCouncillorMessage : TutorialMessage
{
    public TravelCouncillorMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.ChooseTravelCouncillor")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.FinishedDecisionUpdate)
        {
            GameManager.TutorialDisplayManager.ShowMessage<ActiveAssignmentsMessage>();
        }
    }
}
