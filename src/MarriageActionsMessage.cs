/*
 * Defines the marriage tutorial step that follows HouseLimitMessage. Its only behaviour is to
 * trigger the MarriageOptionsEnabled tutorial event when it is closed.
 */
using UnityEngine;

class MarriageActionsMessage : TutorialMessage
{
    public MarriageActionsMessage( GameManager gameManager )
        : base( gameManager, "MarriageTutorial.MarriageActions" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ChainedFromMessageType = typeof( HouseLimitMessage );
    }

    public override void OnClose()
    {
        GameManager.Game.TutorialStateManager.Trigger( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.MarriageOptionsEnabled );
    }
}
