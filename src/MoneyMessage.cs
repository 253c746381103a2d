/*
 * Bottom-left tutorial step chained from the actions-tab step that points a fixed arrow at the
 * money text of the bottom-left toolbar.
 */
using UnityEngine;

internal class MoneyMessage : TutorialMessage
{
    public MoneyMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.Money")
    {
        Alignment = CornerAlignment.BottomLeft;
        Position = new Vector2(600f, BottomLeftToolbarController.CardRect.height + 60f);
        ChainedFromMessageType = typeof(ActionsTabMessage);
    }

    public override void OnShow()
    {
        // The arrow is vertical at three quarters of the rect's width and runs from 50 units past
        // yMax to 2 units inside it, the same placement as the action-points arrow.
        GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(BottomLeftToolbarController.MoneyTextRect.xMin + (BottomLeftToolbarController.MoneyTextRect.width * 0.75f), BottomLeftToolbarController.MoneyTextRect.yMax + 50f),
            new Vector2(BottomLeftToolbarController.MoneyTextRect.xMin + (BottomLeftToolbarController.MoneyTextRect.width * 0.75f), BottomLeftToolbarController.MoneyTextRect.yMax - 2f));
    }
}
