using UnityEngine;

/// <summary>
/// Feelings step between ReactionsMessage, which nothing else follows, and OpinionsMessage.
/// </summary>
internal class HappinessMessage : TutorialMessage
{
    public HappinessMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.Happiness")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ChainedFromMessageType = typeof(ReactionsMessage);
    }
}
