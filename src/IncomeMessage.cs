using UnityEngine;

/// <summary>
/// Assignments step that follows UnlockingActionsMessage when no update panel is open.
/// </summary>
internal class IncomeMessage : TutorialMessage
{
    public IncomeMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.Income")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
    }
}
