/*
 * Three messages on installations that pass data through tutorial state. InstallationsIntroMessage
 * follows ActiveAssignmentsMessage, centres the camera on the home system, raises tutorial events
 * and unlocks the installations panel; a started fleet assignment then shows
 * InstallationsRepairMessage. That message outlines a panel area. When the update named
 * "Assignment.StartAssignmentUpdate" opens, it shows InstallationsRangeMessage.
 * InstallationsRangeMessage focuses the system stored under InstallationRangeTargetSystem and
 * closes itself once the left panel closes.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class InstallationsIntroMessage : TutorialMessage
{
    public InstallationsIntroMessage(GameManager gameManager) : base(gameManager, "InstallationsTutorial.Intro")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        ButtonAction = ButtonActions.None;
        ChainedFromMessageType = typeof(ActiveAssignmentsMessage);
    }

    public override void OnShow()
    {
        Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

        // Camera goes to the home system's x and y at z -500, and the map arrow is offset 5 units
        // in x and y from the system.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -500.0f), 0.5f);
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(5.0f, 5.0f, 0.0f), new Vector2(100.0f, 100.0f));
        GameManager.EntityViewManager.ClearFocused(true);

        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Test_Fleet_Start_Assignment);
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Tutorial_Enter_MapLevel1);
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Installations_Panel);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.FleetAssignmentStart)
        {
            GameManager.TutorialDisplayManager.ShowMessage<InstallationsRepairMessage>();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // The explicit cast throws InvalidCastException if the home system is not a
        // StarSystemView.
        textDict["PCHomeSystem"] = (StarSystemView)GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}

internal class InstallationsRangeMessage : TutorialMessage
{
    public InstallationsRangeMessage(GameManager gameManager) : base(gameManager, "InstallationsTutorial.Ranged")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        // InstallationRangeTargetSystem must hold a StarSystemView before this message shows.
        // Otherwise `as` yields null, and target is used on the next lines.
        StarSystemView target = GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.InstallationRangeTargetSystem) as StarSystemView;
        GameManager.EntityViewManager.Focus(target, true, EntityViewManager.NavigationDirection.New);
        Vector3 targetPos = target.GetPosition();
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(targetPos.x, targetPos.y, -500.0f), 0.5f);
        // A horizontal arrow at scaled screen height minus 440, from x 475 to x 400; with height
        // 1080 it runs at y 640.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(475, MainManager.UIScaleManager.ScaledScreenHeight - 440), new Vector2(400, MainManager.UIScaleManager.ScaledScreenHeight - 440));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded || tutEvent == TutorialEvent.CurrentMapEntityChanged)
        {
            // Each of the two events clears the annotations; the arrow returns only while the
            // stored target system is the left entity.
            GameManager.TutorialDisplayManager.ClearAnnotations();
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.InstallationRangeTargetSystem))
            {
                // The arrow also needs the star system panel on the left, showing the
                // Installations tab or with no tab selected yet (null).
                if (GameManager.PanelManager.LeftPanelController is RevisedStarSystemPanelController panel
                    && (panel.LastSelectedTab == "Installations" || panel.LastSelectedTab == null))
                {
                    GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(475, MainManager.UIScaleManager.ScaledScreenHeight - 440), new Vector2(400, MainManager.UIScaleManager.ScaledScreenHeight - 440));
                } 
            }
            
        }
        else if (tutEvent == TutorialEvent.LeftPanelClosed)
        {
            // Closing the left panel ends this message whichever tab or entity it showed.
            GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.TestInstallationInRangeClosed);
            GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["TargetSystem"] = GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.InstallationRangeTargetSystem);
    }
}

internal class InstallationsRepairMessage : TutorialMessage
{
    public InstallationsRepairMessage(GameManager gameManager) : base(gameManager, "InstallationsTutorial.Repairing")
    {
        Alignment = CornerAlignment.TopLeft;
        Position = new Vector2(440, -300);
        ButtonAction = ButtonActions.None;
     }

    public override void OnShow()
    {
        // A 96 by 96 box at x 300 and y at scaled screen height minus 744; with height 1080 that
        // is y 336.
        GameManager.TutorialDisplayManager.ShowRectangle(new Rect(300, MainManager.UIScaleManager.ScaledScreenHeight - 744, 96, 96));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded || tutEvent == TutorialEvent.CurrentMapEntityChanged)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();
            // Only CharacterAdded with the home system on the left brings the box back; a map
            // entity change leaves it cleared.
            if (tutEvent == TutorialEvent.CharacterAdded && GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerHomeSystem)
            {
                GameManager.TutorialDisplayManager.ShowRectangle(new Rect(300, MainManager.UIScaleManager.ScaledScreenHeight - 744, 96, 96));
            }
        }
        else if (tutEvent == TutorialEvent.UpdateOpened && GameManager.UpdatePanelsManager.CurrentUpdate.Name == "Assignment.StartAssignmentUpdate")
        {
            // Reached on UpdateOpened when the current update is named
            // "Assignment.StartAssignmentUpdate". CurrentUpdate.Name is read directly, so an
            // update must be current when UpdateOpened arrives.
            GameManager.TutorialDisplayManager.ShowMessage<InstallationsRangeMessage>();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // The same cast as in InstallationsIntroMessage throws if the home system is another view
        // type.
        textDict["PCHomeSystem"] = (StarSystemView)GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
