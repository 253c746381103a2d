/*
 * Defines the combat tutorial steps, each reacting to tutorial events by showing the next step or
 * closing itself. AttackSystemMessage leads to ChooseCommanderMessage, then to BuildupMessage,
 * then to VassalJoinedMessage, and LaunchAttackMessage leads to ResolutionMessage. MilitaryMessage
 * follows ExecutorMessage and leads to ProjectionMessage, and ClaimsMessage follows
 * PickRulerMessage. Most steps take the target system from the tutorial state's stored data.
 * PickRulerMessage locks DisplayPunish and ClaimsMessage unlocks it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// This step triggers MenuOpened when shown and waits for the commander-assignment decision; its
/// text names the stored target system.
/// </summary>
class AttackSystemMessage : TutorialMessage
{
    public AttackSystemMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.AttackSystem" )
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new Vector2( 440, -300 );
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Trigger( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.MenuOpened );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        // Both conditions must hold, so any other decision update or any other event leaves this
        // message open. Because && short-circuits, PendingUpdate is read only for
        // DecisionUpdateShown.
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.DecisionUpdateShown
            && GameManager.UpdatePanelsManager.PendingUpdate.Name == "Combat.Assign.CommanderDecisionUpdate" )
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<ChooseCommanderMessage>();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["TargetSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem );
    }
}

/// <summary>
/// This step clears the focused entity, moves the camera to the target system, and waits for a
/// UnitInSystem event before showing VassalJoinedMessage.
/// </summary>
class BuildupMessage : TutorialMessage
{
    public BuildupMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.CombatBuildup" )
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new Vector2( 40, -40 );
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.ClearFocused( true );
        // The stored TargetSystem is cast with as and then used at once, so it must be a
        // StarSystemView for GetPosition to be reached.
        Vector3 sysPos = ( GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem ) as Telmetra.StarDynasties.Engine.Views.StarSystemView ).GetPosition();
        // x and y come from the target system, while z is fixed at -400.
        GameManager.MapCameraMovement.SetMoveRequest( new Vector3( sysPos.x, sysPos.y, -400 ), 0.5f );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.UnitInSystem )
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<VassalJoinedMessage>();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        // RequestCost is a fixed 1 in the text.
        textDict["RequestCost"] = 1;
        textDict["VassalSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.VassalSystem );
        // Vassal is the current ruler of the stored VassalSystem, which is read from tutorial data
        // a second time here.
        textDict["Vassal"] = ( GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.VassalSystem ) as Telmetra.StarDynasties.Engine.Views.StarSystemView ).CurrentRuler.CompatibleInTextFunctions;
    }
}

/// <summary>
/// This step has no show-time setup; it waits for SelectionPanelRedisplayed and then moves to
/// BuildupMessage.
/// </summary>
class ChooseCommanderMessage : TutorialMessage
{
    public ChooseCommanderMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.ChooseCommander" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.SelectionPanelRedisplayed )
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<BuildupMessage>();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["TargetSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem );
    }
}

/// <summary>
/// This step focuses the target system, opens its "Claimants" sub-panel, unlocks DisplayPunish, and
/// outlines an area while that system is on the left. It closes on an UpdateShown event.
/// </summary>
class ClaimsMessage : TutorialMessage
{
    public ClaimsMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.Claims" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ButtonAction = ButtonActions.None;
        this.ChainedFromMessageType = typeof( PickRulerMessage );
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus( GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem ), true, EntityViewManager.NavigationDirection.New );
        (GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController).SetSubPanel( "Claimants" );
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayPunish );

        // OnShow and the EntitySelectionChanged handler share UpdateAnnotations, so the outline is
        // drawn on show and rebuilt after each selection change.
        UpdateAnnotations();
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.UpdateShown )
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
        else if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.EntitySelectionChanged )
        {
            UpdateAnnotations();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["StarSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem );
        // Unlike StarSystem, Candidate's text value is read straight from the returned tutorial
        // data.
        textDict["Candidate"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.Candidate ).CompatibleInTextFunctions;
    }

    private void UpdateAnnotations()
    {
        this.GameManager.TutorialDisplayManager.ClearAnnotations();

        // The left entity is compared with the stored target system, so any other entity, or none,
        // leaves no outline. At a scaled height of 1080 the box covers x 73 to 123 and y 804 to
        // 854.
        if( this.GameManager.EntityViewManager.LeftEntity == GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem ) )
        {
            this.GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 73, MainManager.UIScaleManager.ScaledScreenHeight - 276, 50, 50 ) );
        }
    }
}

/// <summary>
/// This step has no show-time setup or text values; it closes itself when the tactic panel is
/// redisplayed.
/// </summary>
class CountersMessage : TutorialMessage
{
    public CountersMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.CounterTactic" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.TacticPanelRedisplayed )
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }
}

/// <summary>
/// This step unlocks RefineMenuCanBeOpened when shown and moves to ResolutionMessage once the
/// refine panel is redisplayed.
/// </summary>
class LaunchAttackMessage : TutorialMessage
{
    public LaunchAttackMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.Launch" )
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new Vector2( 40, -40 );
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.RefineMenuCanBeOpened );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.RefinePanelRedisplayed )
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<ResolutionMessage>();
        }
    }
}

/// <summary>
/// This step follows ExecutorMessage, sets the MilitaryTutorial Steam stat when shown, and steers
/// the player to the target system's extra tab.
/// </summary>
class MilitaryMessage : TutorialMessage
{
    public MilitaryMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.AnalysePosition" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );

        this.ButtonAction = ButtonActions.None;
        this.ChainedFromMessageType = typeof( ExecutorMessage );
    }

    public override void OnShow()
    {
        SteamManager.Wrapper.SetStat( Telmetra.StarDynasties.Engine.Steam.SteamStatBoolKey.MilitaryTutorial, true );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        // Annotations are cleared on every event, whatever its type, and are redrawn only while
        // the target system is on the left.
        this.GameManager.TutorialDisplayManager.ClearAnnotations();

        if( this.GameManager.EntityViewManager.LeftEntity == GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem ) )
        {
            RevisedStarSystemPanelController starSysPanelController = this.GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController;
            // If the left panel is not a RevisedStarSystemPanelController, lastSelection is null,
            // which falls to the else branch and draws the outline.
            string lastSelection = starSysPanelController == null ? null : starSysPanelController.LastSelectedTab;

            // Once "ExtraTab" is the last selected tab, no outline is drawn and only a
            // RightPanelRedisplayed event moves on to ProjectionMessage.
            if( lastSelection == "ExtraTab" )
            {
                if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.RightPanelRedisplayed )
                {
                    this.GameManager.TutorialDisplayManager.ShowMessage<ProjectionMessage>();
                }
            }
            else
            {
                // At a scaled height of 1080 this box covers x 37 to 87 and y 804 to 854, left of
                // the boxes at 73 and 109 drawn by ClaimsMessage and SystemRebellionMessage.
                this.GameManager.TutorialDisplayManager.ShowRectangle( new Rect( 37, MainManager.UIScaleManager.ScaledScreenHeight - 276, 50, 50 ) );
            }
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        // A direct cast is used here rather than as, so stored data of another type throws
        // InvalidCastException instead of yielding null.
        Telmetra.StarDynasties.Engine.Views.StarSystemView sysView = (Telmetra.StarDynasties.Engine.Views.StarSystemView)GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem );
        // TargetDuke is the system's CurrentLeader, whereas PickRulerMessage names the LegalRuler.
        textDict["TargetDuke"] = sysView.CurrentLeader.CompatibleInTextFunctions;
        textDict["TargetSystem"] = sysView;
    }
}

/// <summary>
/// This step locks DisplayPunish when shown and closes on the next decision update; ClaimsMessage
/// names it as the message it follows.
/// </summary>
class PickRulerMessage : TutorialMessage
{
    public PickRulerMessage( GameManager gameManager )
        : base( gameManager, "CombatTutorial.PickRuler" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Lock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayPunish );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.DecisionUpdateShown )
        {
            // Just close it
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary( IDictionary<string, object> textDict )
    {
        textDict["System"] = GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem );
        // Ruler is the target system's LegalRuler, read after an as cast on the same TargetSystem
        // data stored under System.
        textDict["Ruler"] = ( GameManager.Game.TutorialStateManager.GetTutorialData( TutorialDataKey.TargetSystem ) as Telmetra.StarDynasties.Engine.Views.StarSystemView ).LegalRuler.CompatibleInTextFunctions;
    }
}
