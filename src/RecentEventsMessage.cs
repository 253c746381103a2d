/*
 * Top-right tutorial step with a Next button that sets the tutorial-complete Steam stat when
 * shown; the wrapper drops that write when Steam use is turned off.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Utility;
using UnityEngine;

internal class RecentEventsMessage : TutorialMessage
{
    public RecentEventsMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.RecentEvents")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
        ButtonAction = ButtonActions.Next;
    }

    public override void OnShow()
    {
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TutorialComplete, true);
    }
}
