/*
 * Defines the rebellion tutorial step built around the player's home system. When shown it unlocks
 * DukeInLeftPanel and RebellionRiskShown, moves the camera to the system, focuses it, outlines a
 * 50-by-50 area, and opens the "Rebellion Risk" sub-panel. After a selection change the outline is
 * redrawn only if a star system is on the left. Closing the message triggers LiegemanShown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class SystemRebellionMessage : TutorialMessage
{
    public SystemRebellionMessage( GameManager gameManager )
        : base( gameManager, "SystemRebellionTutorial.SystemRebellion" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DukeInLeftPanel );
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.RebellionRiskShown );

            Vector3 sysPos = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
        // Only x and y come from the system; z is fixed at -500, whereas BuildupMessage uses -400
        // for its target.
        GameManager.MapCameraMovement.SetMoveRequest( new Vector3( sysPos.x, sysPos.y, -500 ), 0.5f );

        GameManager.EntityViewManager.Focus( GameManager.Game.GalaxyView.PlayerHomeSystem, true, EntityViewManager.NavigationDirection.New );
        // At a scaled height of 1080 this rectangle covers x 109 to 159 and y 804 to 854.
        GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 109, MainManager.UIScaleManager.ScaledScreenHeight - 276, 50, 50 ) );

        (GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController).SetSubPanel( "Rebellion Risk" );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.EntitySelectionChanged )
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();

            if( this.GameManager.EntityViewManager.LeftEntity is Telmetra.StarDynasties.Engine.Views.StarSystemView )
            {
                // This is the same rectangle as in OnShow, redrawn after ClearAnnotations has
                // removed it.
                this.GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 109, MainManager.UIScaleManager.ScaledScreenHeight - 276, 50, 50 ) );
            }
        }
    }

    public override void OnClose()
    {
        GameManager.Game.TutorialStateManager.Trigger( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.LiegemanShown );
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["PCSystem"] = GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
