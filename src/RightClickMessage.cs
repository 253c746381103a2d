/*
 * Top-right tutorial step with a Next button, chained from the actions step, that lifts the
 * actions-tutorial lock as soon as it is shown.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;


internal class RightClickMessage : TutorialMessage
{
    public RightClickMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.RightClick")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ButtonAction = ButtonActions.Next;
        ChainedFromMessageType = typeof(ActionsMessage);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ActionsTutorial);
    }
}
