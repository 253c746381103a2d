/*
 * Top-left character-introduction step that, when shown, focuses the player character as a new
 * navigation entry so that character's panel is on screen.
 */
using UnityEngine;

internal class CharacterPanelMessage : TutorialMessage
{
    public CharacterPanelMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.CharacterPanel")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440f, -20f);
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
    }
}
