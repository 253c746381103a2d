/*
 * Council tutorial step whose closing shows the family step, but only when no update panel is
 * current; otherwise this class shows nothing further.
 */
using UnityEngine;

internal class CouncilActionsMessage : TutorialMessage
{
    public CouncilActionsMessage(GameManager gameManager)
        : base(gameManager, "CouncilTutorial.CouncilActions")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
    }

    public override void OnClose()
    {
        if (GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            GameManager.TutorialDisplayManager.ShowMessage<FamilyMessage>();
        }
    }
}
