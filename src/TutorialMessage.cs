/*
 * Defines the step-by-step messages of a welcome tutorial and a combat tutorial. Each is a
 * TutorialMessage subclass that passes a text key to the base constructor and sets its screen
 * corner, offset, button behaviour and, for some, the message it is chained from. Steps move on in
 * one of two ways: OnTutorialEvent calls ShowMessage for the next type when a matching event
 * arrives, or ChainedFromMessageType names the step that comes before. OnShow unlocks tutorial
 * locks, draws highlight rectangles or arrows and focuses entities, and OnClose records Steam
 * stats. PopulateTextDictionary fills text placeholders from data stored in TutorialStateManager.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.SceneManagement;

internal class ProjectionMessage : TutorialMessage {
    public ProjectionMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.PowerProjection") {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440, -300);
    }

    public override void OnShow() {
        // The highlight height follows the scaled screen height; at 1080 it is 605, so the
        // rectangle spans y 190 to 795.
        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(5f, 190f, 390f, MainManager.UIScaleManager.ScaledScreenHeight - 475f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent) {
        RevisedStarSystemPanelController rsspc;
        if (tutEvent == TutorialEvent.NavToSelEntity || tutEvent == TutorialEvent.NavToHovEntity) {
            // Navigating clears every annotation, and the rectangle is drawn again only when the
            // left panel is still on "ExtraTab".
            GameManager.TutorialDisplayManager.ClearAnnotations();
            // The `as` cast gives null when another kind of controller is on the left, and the
            // null check below handles that case.
            rsspc = GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController;
            if (rsspc != null && rsspc.LastSelectedTab == "ExtraTab") {
                GameManager.TutorialDisplayManager.ShowRectangle(new Rect(5f, 190f, 390f, MainManager.UIScaleManager.ScaledScreenHeight - 475f));
            }
        }
    }
}

internal class ResolutionMessage : TutorialMessage {
    public ResolutionMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.CombatResolution") {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        // With no button action, this step moves on in the shown code only when StateUnlock30
        // arrives and CountersMessage is shown.
        ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent) {
        if (tutEvent == TutorialEvent.StateUnlock30) GameManager.TutorialDisplayManager.ShowMessage<CountersMessage>();
    }
}

internal class VassalJoinedMessage : TutorialMessage {
    /// <summary>
    /// Counts the FleetActivate events received since OnShow reset it.
    /// </summary>
    private int NumJoinedEvent;

    public VassalJoinedMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.BuildupVassalJoined") {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(40, -40);
        ButtonAction = ButtonActions.None;
    }

    public override void OnShow() {
        this.GameManager.EntityViewManager.ClearFocused(true);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.TutorialCharacterSelfSelectable);
        // Resetting here makes a repeated showing start counting again from zero.
        NumJoinedEvent = 0;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent) {
        if (tutEvent == TutorialEvent.FleetActivate) {
            NumJoinedEvent++;
        }
        // This is checked after every event, so the third FleetActivate (counts 1, 2, 3) opens
        // LaunchAttackMessage.
        if (NumJoinedEvent == 3) {
            this.GameManager.TutorialDisplayManager.ShowMessage<LaunchAttackMessage>();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict) {
        // The stored vassal-system data must be a StarSystemView with a current ruler, or this
        // throws.
        textDict["Vassal"] = ((GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.TutorialVassalSystem) as StarSystemView).CurrentRuler).CompatibleInTextFunctions;
    }
}

internal class WarActionsMessage : TutorialMessage {
    public WarActionsMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.WarActions") {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
    }

    /// <summary>
    /// Releases the ten locks listed below as soon as this step appears.
    /// </summary>
    public override void OnShow() {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.EndPlayerTurn);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.LoadGame);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ACouncilLeaderSelfSelectable);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.FleetLeft);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ArmyLeft);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.WarsLeft);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.CanDisbandArmy);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.CanAddHeir);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.CanSelectHeir);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.HeirDoesntMatter);
    }

    public override void OnClose() {
        // Closing this step sets the TutorialComplete Steam stat.
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TutorialComplete, true);
    }
}

internal class WarMessage : TutorialMessage {
    public WarMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.War") {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440f, -300f);
        ButtonAction = ButtonActions.None;
        ChainedFromMessageType = typeof(ProjectionMessage);
    }

    public override void OnShow() {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.EnemyCanBeSelected);
        // Fires DiplomacyWarDeclared before the target system is focused and the panel is switched
        // to "ExtraTab".
        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.DiplomacyWarDeclared);
        // This is a hard cast, so it throws if the stored target data is not a StarSystemView.
        var targetSystem = (StarSystemView)GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.TutorialTargetSystem);
        this.GameManager.EntityViewManager.Focus(targetSystem);
        ((RevisedStarSystemPanelController)this.GameManager.PanelManager.LeftPanelController).SetSubPanel("ExtraTab");
        // The two 190x90 boxes are staggered by the screen height. At a scaled height of 1080, one
        // starts at (5, 580) and the other at (190, 670).
        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(5f, MainManager.UIScaleManager.ScaledScreenHeight - 500f, 190f, 90f));
        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(190f, MainManager.UIScaleManager.ScaledScreenHeight - 410f, 190f, 90f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent) {
        RevisedStarSystemPanelController rsspc;
        // Focusing any entity moves the tutorial on to AttackSystemMessage.
        if (tutEvent == TutorialEvent.FocusEntity) {
            GameManager.TutorialDisplayManager.ShowMessage<AttackSystemMessage>();
        }
        if (tutEvent == TutorialEvent.NavToSelEntity || tutEvent == TutorialEvent.NavToHovEntity) {
            GameManager.TutorialDisplayManager.ClearAnnotations();
            var focused = GameManager.EntityViewManager.LeftEntity as StarSystemView;
            // The cast to object makes this a reference comparison, so the highlights come back
            // only for the exact stored target system. A null from the `as` cast never matches a
            // non-null target.
            if ((object)focused == GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.TutorialTargetSystem)) {
                rsspc = GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController;
                if (rsspc != null && rsspc.LastSelectedTab == "ExtraTab") {
                    GameManager.TutorialDisplayManager.ShowRectangle(new Rect(5f, MainManager.UIScaleManager.ScaledScreenHeight - 500f, 190f, 90f));
                    GameManager.TutorialDisplayManager.ShowRectangle(new Rect(190f, MainManager.UIScaleManager.ScaledScreenHeight - 410f, 190f, 90f));
                }
            }
        }
    }
    
    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // The same hard cast as in OnShow; it throws if the stored data is another type.
        var ss = (StarSystemView)GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.TutorialTargetSystem);
        
        // Fills the placeholders from the target system's current leader, the system itself and
        // its faction.
        textDict["TargetDuke"] = ss.CurrentLeader.CompatibleInTextFunctions;
        textDict["TargetSystem"] = ss;
        textDict["TargetFaction"] = ss.Faction;
    }
}

internal class BackToMenuMessage : TutorialMessage {
    public BackToMenuMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.BackToMenu") {
        // Part of the welcome chain, which runs WelcomeMessage, then BackToMenuMessage, then
        // MapMessage, then YourCharacterMessage.
        ChainedFromMessageType = typeof(WelcomeMessage);
    }
}

internal class MapMessage : TutorialMessage {
    public MapMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.Map") {
        ChainedFromMessageType = typeof(BackToMenuMessage);
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-150, -150);
    }

    public override void OnShow() {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.MapButton);
    }
}

internal class WelcomeMessage : TutorialMessage {
    /// <summary>
    /// The feature toggle picks the demo text key instead of the standard one.
    /// </summary>
    public WelcomeMessage(GameManager gameManager) : base(gameManager, FeatureToggles.ShowDemoTutorialMessages ? "WelcomeTutorial.Welcome.Demo" : "WelcomeTutorial.Welcome") {
        // Ties this message to the Init event, so it opens the welcome chain.
        EventTrigger = TutorialEvent.Init;
    }

    public override void OnShow() {
        // Starts fading out the current music, passing the main menu's tutorial clip.
        MainManager.AudioManager.StartMusicFadeoutCurrent(GameManager.MainMenuController.TutorialMusicClip);
    }

}

internal class YourCharacterMessage : TutorialMessage {
    public YourCharacterMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.YourCharacter") {
        Alignment = CornerAlignment.BottomLeft;
        // The x offset is the card's horizontal centre minus 100 plus 8, and the y offset is 100
        // above the card's top. With xMin 0, xMax 200 and yMax 150, the position is (8, 250).
        Position = new Vector2((BottomLeftToolbarController.CardRect.xMax + BottomLeftToolbarController.CardRect.xMin) / 2 - 100 + 8,
            BottomLeftToolbarController.CardRect.yMax + 100);
        ButtonAction = ButtonActions.None;
        ChainedFromMessageType = typeof(MapMessage);
    }

    public override void OnShow() {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.PlayerCharacterSelfSelectable);
        // The arrow runs 60 units straight down, from 20 to 80 below the message and 100 to its
        // right. For a position of (8, 250), that is (108, 230) to (108, 170).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(Position.x + 100, Position.y - 20), new Vector2(Position.x + 100, Position.y - 80));
    }

    public override void OnClose() {
        // Closing this step sets the CharacterProfileViewed Steam stat.
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.CharacterProfileViewed, true);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent) {
        // Selecting an entity, which the unlock in OnShow allows for the player character, moves
        // on to CharacterPanelMessage.
        if (tutEvent == TutorialEvent.EntitySelected) {
            this.GameManager.TutorialDisplayManager.ShowMessage<CharacterPanelMessage>();
        }
    }
}
