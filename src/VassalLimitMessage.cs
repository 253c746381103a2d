/*
 * Defines the vassal-limit tutorial message, anchored bottom-left above the toolbar, with an arrow
 * aimed at the toolbar's vassal text. When shown it unlocks VassalLimitShown and
 * SystemMapsAvailable. When closed it opens SuggestionsMessage unless an update is current. Its
 * text names the player's house and home system.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

class VassalLimitMessage : TutorialMessage
{
    public VassalLimitMessage( GameManager gameManager )
        : base( gameManager, "VassalLimit.Limit" )
    {
        this.Alignment = CornerAlignment.BottomLeft;
        // The vertical offset is the toolbar height plus 50, so it follows the toolbar's size.
        this.Position = new Vector2( 440, BottomLeftToolbarController.Size.y + 50 );
    }

    public override void OnShow()
    {
        // Both arrow ends share an x at three quarters of the vassal text's width, for example x
        // 160 for a rect at x 100 with width 80; y runs from yMax + 50 to yMax - 2.
        GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2( BottomLeftToolbarController.VassalTextRect.xMin +BottomLeftToolbarController.VassalTextRect.width * 0.75f, BottomLeftToolbarController.VassalTextRect.yMax + 50 ),
            new Vector2( BottomLeftToolbarController.VassalTextRect.xMin + BottomLeftToolbarController.VassalTextRect.width * 0.75f, BottomLeftToolbarController.VassalTextRect.yMax - 2 ) );

        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.VassalLimitShown );
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.SystemMapsAvailable );
    }

    public override void OnClose()
    {
        if( GameManager.UpdatePanelsManager.CurrentUpdate == null )
        {
            GameManager.TutorialDisplayManager.ShowMessage<SuggestionsMessage>();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["PCHouse"] = GameManager.Game.GalaxyView.PlayerHouse.CompatibleInTextFunctions;
        textDict["PCSystem"] = GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
