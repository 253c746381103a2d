using UnityEngine;

/// <summary>
/// Shown by OpinionsMessage once the player character is compared with their latest spouse.
/// </summary>
internal class OpinionDetailsMessage : TutorialMessage
{
    public OpinionDetailsMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.OpinionDetails")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
    }
}
