/*
 * Defines the marriage tutorial step "MarriageTutorial.HouseSizeLimit". It repeats
 * FindingPartnerMessage's house focus and 120-by-30 outline and puts the player's house in its
 * text. It leaves ButtonAction unset and handles only selection changes, so no tutorial event here
 * moves the tutorial on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class HouseLimitMessage : TutorialMessage
{
    public HouseLimitMessage( GameManager gameManager )
        : base( gameManager, "MarriageTutorial.HouseSizeLimit" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        // The house view itself is stored here, not its CompatibleInTextFunctions as the heir
        // entries use.
        textDict["PCHouse"] = this.GameManager.Game.GalaxyView.PlayerHouse;
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus( GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New );
        GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 190.0f, MainManager.UIScaleManager.ScaledScreenHeight - 115, 120, 30 ) );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.EntitySelectionChanged )
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();

            if( this.GameManager.EntityViewManager.LeftEntity is Telmetra.StarDynasties.Engine.Views.HouseView )
            {
                this.GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 190.0f, MainManager.UIScaleManager.ScaledScreenHeight - 115, 120, 30 ) );
            }
        }
    }

}
