/*
 * Defines the marriage tutorial step that follows FamilyMessage. It unlocks marriage and triggers
 * MenuOpened, and it opens the Family sub-panel when the player character is on the left. It then
 * waits for a decision update named "Marriage.ChooseMarriagePartnerDecisionUpdate" that involves
 * the house heir, and at that point moves to FindingPartnerMessage.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Views.Views;

class MarriageMessage : TutorialMessage
{
    public MarriageMessage( GameManager gameManager )
        : base( gameManager, "MarriageTutorial.Marriage" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof( FamilyMessage );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.Marriage );
        GameManager.Game.TutorialStateManager.Trigger( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.MenuOpened );

        // The sub-panel is switched only when the left entity is the player character; otherwise
        // the left panel is left as it is.
        if( GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter )
        {
            (GameManager.PanelManager.LeftPanelController as RevisedCharacterPanelController).SetSubPanel( "Family" );
        }
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.DecisionUpdateShown )
        {
            // Both the update name and the heir must match. A partner decision about any other
            // character leaves this message open.
            if( GameManager.UpdatePanelsManager.PendingUpdate.Name == "Marriage.ChooseMarriagePartnerDecisionUpdate" )
            {
                if( GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList.Contains( GameManager.Game.GalaxyView.PlayerHouse.Heir ) )
                {
                    this.GameManager.TutorialDisplayManager.ShowMessage<FindingPartnerMessage>();
                }
            }
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        // The heir is read each time the text is built, so the text names whoever is heir at that
        // moment.
        textDict["Heir"] = this.GameManager.Game.GalaxyView.PlayerHouse.Heir.CompatibleInTextFunctions;
    }
}
