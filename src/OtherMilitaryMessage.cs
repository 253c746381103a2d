/*
 * Defines the military tutorial step that unlocks RulerInLeftPanel when shown. When closed it
 * moves on to DiplomacyMessage, but only if no update is current; otherwise no follow-up message
 * is shown.
 */
using UnityEngine;

class OtherMilitaryMessage : TutorialMessage
{
    public OtherMilitaryMessage( GameManager gameManager )
        : base( gameManager, "MilitaryTutorial.OtherTools" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.RulerInLeftPanel );
    }

    public override void OnClose()
    {
        if( GameManager.UpdatePanelsManager.CurrentUpdate == null )
        {
            GameManager.TutorialDisplayManager.ShowMessage<DiplomacyMessage>();
        }
    }
}
