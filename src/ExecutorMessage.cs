/*
 * Defines the punishment tutorial step that follows JusticeMessage. When shown it unlocks
 * DisplayPunish. On the next UpdateShown event it unlocks DisplayHermit and hands over to
 * MilitaryMessage, and its text names the player's home system.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Views.Views;

class ExecutorMessage : TutorialMessage
{
    public ExecutorMessage( GameManager gameManager )
        : base( gameManager, "PunishmentTutorial.Executing" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ButtonAction = ButtonActions.None;
        // JusticeMessage locks DisplayPunish in its OnShow, and the OnShow here lifts that lock
        // again.
        this.ChainedFromMessageType = typeof( JusticeMessage );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayPunish );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.UpdateShown )
        {
            // The unlock runs before ShowMessage, so DisplayHermit is already unlocked when
            // MilitaryMessage appears.
            GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayHermit );

            GameManager.TutorialDisplayManager.ShowMessage<MilitaryMessage>();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["PCSystem"] = GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
