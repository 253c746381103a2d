/*
 * Defines the politics tutorial step that unlocks Power and TargetRightEntityWithOtherControls
 * when shown. When closed it opens OtherMilitaryMessage.
 */
using UnityEngine;

class PoliticsMessage : TutorialMessage
{
    public PoliticsMessage( GameManager gameManager )
        : base( gameManager, "PoliticsTutorial.Politics" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.Power );

        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.TargetRightEntityWithOtherControls );
    }

    public override void OnClose()
    {
        // If an update is current, closing ends the chain here without showing a follow-up.
        if( GameManager.UpdatePanelsManager.CurrentUpdate == null )
        {
            GameManager.TutorialDisplayManager.ShowMessage<OtherMilitaryMessage>();
        }
    }
}
