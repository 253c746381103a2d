/*
 * Defines the combat tutorial message "CombatTutorial.Annexation". It sits 40 units in from the
 * top-right corner, closes itself when an UpdateShown tutorial event arrives, and puts the
 * tutorial's stored target system into its text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Views.Views;

class AnnexationMessage : TutorialMessage
{
    public AnnexationMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.Annexation" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        // No button action is set, so the UpdateShown branch below is where this message gets
        // closed.
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.UpdateShown )
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        // The StarSystem placeholder takes the TargetSystem tutorial data as returned, without a
        // cast.
        textDict["StarSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem );
    }
}
