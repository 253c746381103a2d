/*
 * Key-relationship messages, chained in the order TabPanelsMessage, ColoniesMessage,
 * FactionsMessage, IndependenceMessage, LeaguesMessage, VassalageMessage, UncolonizedMessage.
 * ColoniesMessage, FactionsMessage and LeaguesMessage move the camera to a system, draw a map
 * arrow and screen arrows, focus the player character and close the map level container. After
 * each CharacterAdded they clear and redraw the same annotations, with the character panel arrow
 * only while the player character is on the left. UncolonizedMessage finds an uncolonized system
 * by a breadth-first walk over system links from the home system.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class ColoniesMessage : TutorialMessage
{
    public ColoniesMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Colonies")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-100, -100);
        ChainedFromMessageType = typeof(TabPanelsMessage);
    }

    public override void OnShow()
    {
        Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
        // Camera at the home system's x and y with z -500; the map arrow is offset 5 units in x
        // and y.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -500.0f), 0.5f);
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(5.0f, 5.0f, 0.0f), new Vector2(100.0f, 100.0f));

        // Focuses the player character; the arrow after it runs from x 95 to x 45 at scaled screen
        // height minus 160, e.g. y 920 at height 1080.
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95, MainManager.UIScaleManager.ScaledScreenHeight - 160), new Vector2(45, MainManager.UIScaleManager.ScaledScreenHeight - 160));
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Tutorial_Key_Relationships_Panel_Show);
        GameManager.MapLevelContainer.CloseIfOpen();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded)
        {
            // After clearing, the map arrow is put back on every CharacterAdded, the panel arrow
            // only while the player character is the left entity.
            GameManager.TutorialDisplayManager.ClearAnnotations();
            Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
            GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(5.0f, 5.0f, 0.0f), new Vector2(100.0f, 100.0f));
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95, MainManager.UIScaleManager.ScaledScreenHeight - 160), new Vector2(45, MainManager.UIScaleManager.ScaledScreenHeight - 160));
            }
        }
    }
}

internal class FactionsMessage : TutorialMessage
{
    public FactionsMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Factions")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-100, -100);
        ChainedFromMessageType = typeof(ColoniesMessage);
    }

    public override void OnShow()
    {
        Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
        // Same focus point as ColoniesMessage, but with z -750 instead of -500.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -750.0f), 1.0f);
        GameManager.TutorialDisplayManager.ShowFactionGlow(GameManager.Game.GalaxyView.PlayerFaction);
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
        // Arrow at y 75 from 50 left of CardRect.x to 2 past it; with CardRect.x 300 it runs from
        // x 250 to x 302.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50, 75), new Vector2(BottomLeftToolbarController.CardRect.x + 2, 75));

        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        // The panel arrow uses scaled screen height minus 90 where ColoniesMessage uses minus 160.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95, MainManager.UIScaleManager.ScaledScreenHeight - 90), new Vector2(45, MainManager.UIScaleManager.ScaledScreenHeight - 90));
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Tutorial_Key_Relationships_Player_Faction_Flag_Shown);
        GameManager.MapLevelContainer.CloseIfOpen();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded)
        {
            // The glow, map arrow and card arrow are all redrawn after clearing; the panel arrow
            // again depends on the left entity.
            GameManager.TutorialDisplayManager.ClearAnnotations();
            Vector3 vFocus = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();
            GameManager.TutorialDisplayManager.ShowFactionGlow(GameManager.Game.GalaxyView.PlayerFaction);
            GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
            GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50, 75), new Vector2(BottomLeftToolbarController.CardRect.x + 2, 75));
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95,  MainManager.UIScaleManager.ScaledScreenHeight - 90), new Vector2(45,  MainManager.UIScaleManager.ScaledScreenHeight - 90));
            }
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["PCFaction"] = GameManager.Game.GalaxyView.PlayerFaction.CompatibleInTextFunctions;
    }
}

/// <summary>
/// Has no handlers of its own; it only sets its text key, placement and place after FactionsMessage
/// in the chain.
/// </summary>
internal class IndependenceMessage : TutorialMessage
{
    public IndependenceMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Independence")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-100, -100);
        ChainedFromMessageType = typeof(FactionsMessage);
    }
}

internal class LeaguesMessage : TutorialMessage
{
    public LeaguesMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Leagues")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-100, -100);
        ChainedFromMessageType = typeof(IndependenceMessage);
    }

    public override void OnShow()
    {
        // Centres on the capital of the player's league, so PlayerLeague and its CapitalSystem
        // must be set; z is -850 here.
        Vector3 vFocus = GameManager.Game.GalaxyView.PlayerLeague.CapitalSystem.GetPosition();
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -850.0f), 1.0f);
        GameManager.TutorialDisplayManager.ShowLeagueGlow(GameManager.Game.GalaxyView.PlayerLeague);
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
        // Same card arrow as FactionsMessage, but at y 111 instead of 75.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50, 111), new Vector2(BottomLeftToolbarController.CardRect.x + 2, 111));

        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        // The panel arrow here sits at scaled screen height minus 59.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95, MainManager.UIScaleManager.ScaledScreenHeight - 59), new Vector2(45, MainManager.UIScaleManager.ScaledScreenHeight - 59));
        GameManager.MapLevelContainer.CloseIfOpen();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.CharacterAdded)
        {
            // The same redraw as FactionsMessage, using the league glow and the league's capital
            // instead of the faction and home system.
            GameManager.TutorialDisplayManager.ClearAnnotations();
            Vector3 vFocus = GameManager.Game.GalaxyView.PlayerLeague.CapitalSystem.GetPosition();
            GameManager.TutorialDisplayManager.ShowLeagueGlow(GameManager.Game.GalaxyView.PlayerLeague);
            GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
            GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50, 111), new Vector2(BottomLeftToolbarController.CardRect.x + 2, 111));
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95,  MainManager.UIScaleManager.ScaledScreenHeight - 59), new Vector2(45,  MainManager.UIScaleManager.ScaledScreenHeight - 59));
            }
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // PCLeague holds the league object itself, while the archon entry uses
        // CompatibleInTextFunctions; CurrentArchon must be set.
        textDict["PCLeague"] = GameManager.Game.GalaxyView.PlayerLeague;
        textDict["PCLeagueArchon"] = GameManager.Game.GalaxyView.PlayerLeague.CurrentArchon.CompatibleInTextFunctions;
    }
}

internal class UncolonizedMessage : TutorialMessage
{
    public UncolonizedMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Uncolonized")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-100, -100);
        ChainedFromMessageType = typeof(VassalageMessage);
    }

    public override void OnShow()
    {
        // FindFirstUncolonized returns null when no uncolonized system is found, and GetPosition
        // is then called on the result, so one must be reachable.
        StarSystemView targetSystem = FindFirstUncolonized();
        Vector3 vFocus = targetSystem.GetPosition();
        // Camera at the found system's x and y with z -300, and the map arrow offset 2.5 units in
        // x and y.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(vFocus.x, vFocus.y, -300), 2f);
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(vFocus + new Vector3(2.5f, 2.5f, 0.0f), new Vector2(100.0f, 100.0f));
        GameManager.MapLevelContainer.CloseIfOpen();
    }

    /// <summary>
    /// A breadth-first search over LinkedSystems from the home system, using the pooled list as
    /// both queue and visited set. Index i walks the list while new systems are appended to its
    /// end. The first uncolonized link met is returned, so it lies the fewest hops away through
    /// colonized systems. The home system itself is never tested. Example: home H links A and B,
    /// both colonized, and A links C, uncolonized; i=0 appends A and B, then i=1 skips H as already
    /// listed and returns C.
    /// </summary>
    private StarSystemView FindFirstUncolonized()
    {
        // The using block disposes the pooled list on every exit, including the early return
        // inside the loop.
        using (Telmetra.StarDynasties.Engine.Memory.Collections.PooledList<StarSystemView> visited = Telmetra.StarDynasties.Engine.Memory.Collections.PooledList<StarSystemView>.Get(100))
        {
            visited.Add(GameManager.Game.GalaxyView.PlayerHomeSystem);
            // Count is read on each pass, so systems appended during the loop are visited too; the
            // loop stops once no new colonized system was added.
            for (int i = 0; i < visited.Count; ++i)
            {
                foreach (StarSystemView linkedSystem in visited[i].LinkedSystems)
                {
                    if (!linkedSystem.IsColonized)
                    {
                        return linkedSystem;
                    }
                    else if (!visited.Contains(linkedSystem))
                    {
                        // Reached only for colonized systems not yet listed; the Contains check
                        // keeps each system in the list once, so systems linking back to each
                        // other do not make the walk run on.
                        visited.Add(linkedSystem);
                    }
                }
            }
        }

        // Reached when every system reachable through colonized links is colonized.
        return null;
    }
}

/// <summary>
/// Has no handlers of its own; it only sets its text key, placement and place after LeaguesMessage
/// in the chain.
/// </summary>
internal class VassalageMessage : TutorialMessage
{
    public VassalageMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Vassalage")
    {
        Alignment = CornerAlignment.TopRight;
        Position = new Vector2(-40, -40);
        ChainedFromMessageType = typeof(LeaguesMessage);
    }
}
