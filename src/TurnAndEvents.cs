/*
 * Defines two chained turn-and-events tutorial steps. EndTurnMessage follows VictoryMessage, draws
 * an arrow near the bottom-right, unlocks EndTurn and DisplayPunish, and hands over to
 * EventMessage on a decision update. EventMessage re-locks DisplayPunish and triggers
 * ReactionsOpened on UpdateShown, then hands over to ReactionsMessage on a decision update.
 */
using UnityEngine;

class EndTurnMessage : TutorialMessage
{
    public EndTurnMessage( GameManager gameManager )
        : base( gameManager, "TurnAndEventsTutorial.EndTurn" )
    {
        this.Alignment = CornerAlignment.BottomRight;
        this.Position = new Vector2( -100, 150 );

        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof( VictoryMessage );
    }

    public override void OnShow()
    {
        // The arrow is vertical, 66 units in from the scaled right edge, and runs from y 150 to y
        // 100; at a width of 1920 both ends sit at x 1854.
        GameManager.TutorialDisplayManager.ShowFixedArrow( new Vector2( MainManager.UIScaleManager.ScaledScreenWidth - 66, 150 ), new Vector2( MainManager.UIScaleManager.ScaledScreenWidth - 66, 100 ) );

        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.EndTurn );
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayPunish );
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.DecisionUpdateShown )
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<EventMessage>();
        }
    }
}

class EventMessage : TutorialMessage
{
    public EventMessage( GameManager gameManager )
        : base( gameManager, "TurnAndEventsTutorial.Event" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );

        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent tutEvent )
    {
        if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.UpdateShown )
        {
            // This Lock reverses the DisplayPunish unlock made in EndTurnMessage's OnShow.
            this.GameManager.Game.TutorialStateManager.Lock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.DisplayPunish );
            this.GameManager.Game.TutorialStateManager.Trigger( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.ReactionsOpened );
        }
        else if( tutEvent == Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.DecisionUpdateShown )
        {
            // UpdateShown and DecisionUpdateShown are handled apart, and only a decision update
            // advances the tutorial.
            this.GameManager.TutorialDisplayManager.ShowMessage<ReactionsMessage>();
        }
    }
}
