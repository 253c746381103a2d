/*
 * Buttonless step reached from the choose-character step when a pick-location update involves a
 * non-player character. Any finished decision update leads on to the active-assignments step.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class TravelNormalMessage : TutorialMessage
{
    public TravelNormalMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.ChooseTravelNormal")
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

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // The star system text is the pending update's location at the time the text is built.
        textDict["StarSystem"] = GameManager.UpdatePanelsManager.PendingUpdate.Location;
    }
}
