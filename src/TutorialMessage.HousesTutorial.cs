/*
 * Four messages about houses. HousesMessage follows UncolonizedMessage, and MembersMessage follows
 * it; each moves the camera to the player's home system. During MembersMessage, a change of the
 * selected dynasty member shows InheritanceMessage, which points at the house panel and names the
 * player character and heir. VictoryMessage is chained after InheritanceMessage. It unlocks the
 * victory score panel and points at it, drops the arrow once that panel opens, and sets a Steam
 * stat on close.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class HousesMessage : TutorialMessage
{
    public HousesMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.House")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        ChainedFromMessageType = typeof(UncolonizedMessage);
    }

    public override void OnShow()
    {
        Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
        // Keeps the home system's x and y and sets the camera's z to -500.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -500.0f), 1.0f);
    }
}

internal class InheritanceMessage : TutorialMessage
{
    public InheritanceMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.Inheritance")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440, -400);
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // The arrow is drawn while the text is built, at x 43 from scaled screen height minus 585
        // to minus 635; with height 1080 it runs from y 495 to y 445.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(43, MainManager.UIScaleManager.ScaledScreenHeight - 585), new Vector2(43, MainManager.UIScaleManager.ScaledScreenHeight - 635));
        textDict["PC"] = GameManager.Game.GalaxyView.PlayerCharacter.CompatibleInTextFunctions;
        // Heir is read without a check, so the player's house must have an heir when this text is
        // built.
        textDict["PCHeir"] = GameManager.Game.GalaxyView.PlayerHouse.Heir.CompatibleInTextFunctions;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded || tutEvent == TutorialEvent.CurrentMapEntityChanged)
        {
            // Either event clears the annotations. The arrow is put back only for CharacterAdded
            // while the player's house is on the left, so a map entity change leaves it off.
            GameManager.TutorialDisplayManager.ClearAnnotations();
            if (tutEvent == TutorialEvent.CharacterAdded && GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerHouse)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(43,  MainManager.UIScaleManager.ScaledScreenHeight - 585), new Vector2(43,  MainManager.UIScaleManager.ScaledScreenHeight - 635));
            }
        }
    }
}

internal class MembersMessage : TutorialMessage
{
    public MembersMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.Members")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        ButtonAction = ButtonActions.None;
        ChainedFromMessageType = typeof(HousesMessage);
    }

    public override void OnShow()
    {
        if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerHouse)
        {
            // Focus is cleared only when the player's house is the left entity; any other left
            // entity stays focused.
            GameManager.EntityViewManager.ClearFocused(true);
        }

        GameManager.TutorialDisplayManager.ShowFactionGlow(GameManager.Game.GalaxyView.PlayerFaction);
        
        Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -500.0f), 1.0f);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CurrentDynastyMemberCharacterChanged)
        {
            // InheritanceMessage is opened by this event rather than through
            // ChainedFromMessageType.
            GameManager.TutorialDisplayManager.ShowMessage<InheritanceMessage>();
        }
    }
}

internal class VictoryMessage : TutorialMessage
{
    public VictoryMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.VictoryLoss")
    {
        Alignment = CornerAlignment.BottomRight;
        Position = new Vector2(-100, 150);
        ChainedFromMessageType = typeof(InheritanceMessage);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.VICTORY_SCORE_PANEL);
        // The arrow sits 66 in from the scaled screen width and runs from y 90 to y 35; with width
        // 1920 it is at x 1854.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 66, 90), new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 66, 35));
    }

    public override void OnClose()
    {
        SteamManager.Wrapper.SetStat(Telmetra.StarDynasties.Engine.Steam.SteamStatBoolKey.TUTORIAL_EXPLAINED_VICTORY_LOSS, true);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.VictoryScorePanelOpened)
        {
            // Opening the panel removes the arrow while the message itself stays open.
            GameManager.TutorialDisplayManager.ClearAnnotations();
        }
    }
}
