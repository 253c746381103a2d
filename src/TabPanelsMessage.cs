/*
 * Top-left character-introduction step chained from the skills step, with no behavior beyond its
 * placement.
 */
using UnityEngine;

internal class TabPanelsMessage : TutorialMessage
{
    public TabPanelsMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.TabPanels")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440f, -400f);
        ChainedFromMessageType = typeof(SkillsMessage);
    }
}
