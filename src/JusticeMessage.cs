/*
 * Defines the punishment tutorial step that locks DisplayPunish when shown. Its text is built from
 * the characters attached to the pending update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Views.Views;

class JusticeMessage : TutorialMessage
{
    public JusticeMessage( GameManager gameManager )
        : base( gameManager, "PunishmentTutorial.Justice" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Lock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayPunish );
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        // Non-leaders fill Vassal, and leaders other than the player character fill Criminal, so
        // the player's own entry is skipped. If several characters fit one role, the last one in
        // the list wins. A role with no match leaves its key unset.
        IList<Telmetra.StarDynasties.Engine.Views.CharacterView> relatedCharacters = GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList;

        for( int i = 0; i < relatedCharacters.Count; i++ )
        {
            if( !relatedCharacters[i].IsLeader )
            {
                textDict["Vassal"] = relatedCharacters[i].CompatibleInTextFunctions;
            }
            else if( relatedCharacters[i] != GameManager.Game.GalaxyView.PlayerCharacter )
            {
                textDict["Criminal"] = relatedCharacters[i].CompatibleInTextFunctions;
            }
        }
    }
}
