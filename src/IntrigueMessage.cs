/*
 * Defines the secrets tutorial step that follows SecretsMessage. It unlocks intrigue controls when
 * shown. When closed it triggers ExpeditionsShown, unlocks SpyControls, and refreshes the
 * expeditions panel.
 */
using UnityEngine;

class IntrigueMessage : TutorialMessage
{
    public IntrigueMessage( GameManager gameManager )
        : base( gameManager, "SecretsTutorial.Security" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );

        this.ChainedFromMessageType = typeof( SecretsMessage );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.IntrigueControls );
    }

    public override void OnClose()
    {
        // The trigger and the SpyControls unlock come before the panel refresh, so UpdateContents
        // runs with both already applied.
        GameManager.Game.TutorialStateManager.Trigger( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.ExpeditionsShown );

        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.SpyControls );

        // Required so that the intrigue buttons are enabled (otherwise there is some lag until the next update)
        GameManager.ActionManager.BottomRightToolbarController.ExpeditionsPanel.UpdateContents();
    }
}
