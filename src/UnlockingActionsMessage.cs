/*
 * Step chained from the arrests step whose closing shows the income step, but only when no update
 * panel is current; closing during an update shows nothing further here.
 */
using UnityEngine;

internal class UnlockingActionsMessage : TutorialMessage
{
    public UnlockingActionsMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.UnlockingActions")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ChainedFromMessageType = typeof(ArrestsMessage);
    }

    public override void OnClose()
    {
        if (GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            GameManager.TutorialDisplayManager.ShowMessage<IncomeMessage>();
        }
    }
}
