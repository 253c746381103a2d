/*
 * Top-left tutorial step with a Next button that focuses the player's house and lifts the
 * assignments-tutorial lock.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class ActiveAssignmentsMessage : TutorialMessage
{
    public ActiveAssignmentsMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.ActiveAssignments")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440f, -250f);
        ButtonAction = ButtonActions.Next;
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);
        // The lock is lifted as soon as this message is shown, not when Next is pressed.
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.AssignmentsTutorial);
    }
}
