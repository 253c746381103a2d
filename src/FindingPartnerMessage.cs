/*
 * Defines the marriage tutorial step that focuses the player's house and outlines a fixed
 * 120-by-30 area near the bottom-left of the scaled screen. It redraws that outline after
 * selection changes, but only while a house view is on the left. An UpdateShown event moves on to
 * HouseLimitMessage, and the text names the heir.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Views.Views;

class FindingPartnerMessage : TutorialMessage
{
    public FindingPartnerMessage( GameManager gameManager )
        : base( gameManager, "MarriageTutorial.FindPartner" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus( GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New );
        // The rectangle's y is measured from the scaled screen height, so at a scaled height of
        // 1080 it spans y 965 to 995.
        GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 190.0f, MainManager.UIScaleManager.ScaledScreenHeight - 115, 120, 30 ) );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.UpdateShown )
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<HouseLimitMessage>();
        }

        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.EntitySelectionChanged )
        {
            // Annotations are cleared on every selection change, so any entity other than a
            // HouseView on the left leaves no outline.
            this.GameManager.TutorialDisplayManager.ClearAnnotations();

            if( this.GameManager.EntityViewManager.LeftEntity is Telmetra.StarDynasties.Engine.Views.HouseView )
            {
                this.GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 190.0f, MainManager.UIScaleManager.ScaledScreenHeight - 115, 120, 30 ) );
            }
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["Heir"] = this.GameManager.Game.GalaxyView.PlayerHouse.Heir.CompatibleInTextFunctions;
    }

}
