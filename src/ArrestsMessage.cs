/*
 * Top-right tutorial step that unlocks arrests when shown and fills its text with the player's
 * home system, plus the house and text-ready form of the last stored visitor.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;


internal class ArrestsMessage : TutorialMessage
{
    public ArrestsMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.Arrests")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40f, -40f);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.UnlockArrests);
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["PCSystem"] = GameManager.Game.GalaxyView.PlayerHomeSystem;
        // Both visitor entries read the LastVisitorData tutorial data, so that data must be stored
        // before this message's text is built.
        textDict["Visitor"] = GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.LastVisitorData).CompatibleInTextFunctions;
        textDict["House"] = GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.LastVisitorData).GetHouse();
    }
}
