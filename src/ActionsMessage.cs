/*
 * Bottom-left tutorial step that points a fixed arrow at the action-points text of the bottom-left
 * toolbar and, when shown, sets the tutorial-complete Steam stat.
 */
using log4net;
using UnityEngine;
using Telmetra.StarDynasties.Engine.Steam;

internal class ActionsMessage : TutorialMessage
{
    public ActionsMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.Actions")
    {
        Alignment = CornerAlignment.BottomLeft;
        Position = new Vector2(600f, BottomLeftToolbarController.CardRect.height + 60f);
    }

    public override void OnShow()
    {
        // Both arrow ends sit at three quarters of the text rect's width, and the arrow runs from
        // 50 units past the rect's yMax to 2 units inside it.
        GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(BottomLeftToolbarController.APTextRect.xMin + (BottomLeftToolbarController.APTextRect.width * 0.75f), BottomLeftToolbarController.APTextRect.yMax + 50f),
            new Vector2(BottomLeftToolbarController.APTextRect.xMin + (BottomLeftToolbarController.APTextRect.width * 0.75f), BottomLeftToolbarController.APTextRect.yMax - 2f));
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TutorialComplete, true);
    }
}
