/*
 * HealthMessage unlocks the health and vassal-limit tutorial locks when shown. On close it moves
 * on to VassalLimitMessage, but only when no update panel is open.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class HealthMessage : TutorialMessage
{
    public HealthMessage(GameManager gameManager) : base(gameManager, "HealthTutorial.Health")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
    }
    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.TUTORIAL_HEALTH);
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.TUTORIAL_VASSAL_LIMIT);
    }

    public override void OnClose()
    {
        // If an update is current, this message does not show VassalLimitMessage at all.
        if (GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            GameManager.TutorialDisplayManager.ShowMessage<VassalLimitMessage>();
        }
    }
}
