using UnityEngine;

/// <summary>
/// Step that follows OtherMilitaryMessage, the military tools, when no update panel is open.
/// </summary>
internal class DiplomacyMessage : TutorialMessage
{
    public DiplomacyMessage(GameManager gameManager) : base(gameManager, "MilitaryTutorial.Diplomacy")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
    }
}
