using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using Xunit;

/// <summary>Entity panels, focus, tooltips, hover highlight and drag and drop in a running game.</summary>
public class PanelTests
{
    [Fact]
    public void ClicksOnAStarAPortraitAMapSymbolAndALinkFocusTheLeftPanelWhichNavigatesAndCloses()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            EntityViewManager focus = game.EntityViewManager;
            StarSystemView home = game.Game.GalaxyView.PlayerHomeSystem;
            CharacterView player = game.Game.GalaxyView.PlayerCharacter;
            FactionView faction = game.Game.GalaxyView.PlayerFaction;

            run.Do("click " + home.GetName(), "frames 2");
            Assert.Same(home, focus.LeftEntity);
            Assert.Contains("\"Capital of " + faction.GetName() + "\"", run.Screen());

            run.Do("click Portrait (" + player.GetName() + ")", "frames 2");
            Assert.Same(player, focus.LeftEntity);
            Assert.IsType<RevisedCharacterPanelController>(game.PanelManager.LeftPanelController);
            // The clicked portrait went back to its pool with the old panel: nothing stays hovered.
            Assert.Null(game.HoveredEntityManager.HoveredEntity);

            run.Do("click " + home.GetName() + " Decorator/Symbols/Capital", "frames 2");
            Assert.Same(faction, focus.LeftEntity);
            Assert.Contains("\"Your faction\"", run.Screen());

            // The faction's Systems tab holds a card per system; a card's click focuses its system.
            run.Do("click Star System Card (" + home.GetName() + ")", "frames 2");
            Assert.Same(home, focus.LeftEntity);

            run.Do("click Button (window_back_button)", "frames 2", "click Button (window_back_button)", "frames 2");
            Assert.Same(player, focus.LeftEntity);
            run.Do("click Button (window_forward_button)", "frames 2");
            Assert.Same(faction, focus.LeftEntity);

            // A link in a text: the claimants tab names the system's leader.
            run.Do("click " + home.GetName(), "frames 2", "click [icon_importanceconcept]", "frames 2", "click " + player.GetName(), "frames 2");
            Assert.Same(player, focus.LeftEntity);

            // The flip button contrasts the focused character: the right panel shows them, the left one closes.
            run.Do("click [verticalflip]", "frames 2");
            Assert.Null(focus.LeftEntity);
            Assert.Same(player, ((FixedEntityPanel)game.PanelManager.RightPanelController).Entity);

            run.Do("click " + home.GetName(), "frames 2", "click Left RevisedStarSystemPanelController/Header/Button (window_close_button)", "frames 2");
            Assert.Null(focus.LeftEntity);
            Assert.Null(game.PanelManager.LeftPanelController);
            Assert.DoesNotContain("window_back_button", run.Screen());
        }
    }

    [Fact]
    public void PanelsShowTheirDataCardsTheEnginesTabsThroughTheExternalControlsAndTheActionsTab()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            StarSystemView home = game.Game.GalaxyView.PlayerHomeSystem;
            CharacterView player = game.Game.GalaxyView.PlayerCharacter;

            // A star system opens on the engine's Claimants tab: a character card and two ribbons.
            run.Do("click " + home.GetName(), "frames 2");
            string screen = run.Screen();
            Assert.Single(game.PanelManager.LeftPanelController.GetComponentsInChildren<ExternalCharacterCardController>());
            Assert.Contains("\"Leader of " + home.Faction.GetName() + "\"", screen);
            // Its own tab shows the installations' cards.
            run.Do("click [icon_investigator]", "frames 2");
            Assert.Contains("InstallationControl: [", run.Screen());
            // A member system's card puts its tax on a line of its own, which opens the tax topic.
            StarSystemView member = game.Game.GalaxyView.PlayerFaction.Systems.First(s => !s.IsCapitalSystem && s.IsPopulated);
            string tax = "Tax " + (member.EffectiveTaxRate * 100f).ToString("n0") + "%";
            run.Do("click " + member.GetName(), "frames 2");
            Assert.Contains("Text Renderer: \"" + tax + "\"", run.Screen());
            run.Do("click \"" + tax + "\"", "frames 2");
            Assert.Contains("\"Codex: Taxes\"", run.Screen());
            run.Do("click OK", "frames 2");

            // A character: the skills bar, the data card, and the feelings tab first.
            run.Do("click Portrait (" + player.GetName() + ")", "frames 2");
            screen = run.Screen();
            foreach (CharacterView.CharacterSkill skill in player.VisibleSkills)
            {
                Assert.Matches("Text Renderer: \"" + skill.Level + "\"", screen);
            }
            Assert.Contains("\"Yourself, aged " + player.AgeInYears + "\"", screen);
            Assert.Contains("\"Feelings\"", screen);
            Assert.Contains("\"Reputation\"", screen);
            Assert.Contains("\"Happiness\"", screen);
            Assert.Contains("Contrast a character", screen);

            // The toolbar's money focuses the player's house on its Accounts tab: a bar, a button, a
            // list, a slider and a ribbon. A click at the slider's middle projects six turns.
            run.Do("click " + (int)System.Math.Floor(player.Wealth), "frames 2");
            FixedEntityPanel panel = (FixedEntityPanel)game.PanelManager.LeftPanelController;
            Assert.Same(player.House, panel.Entity);
            Assert.Equal("Accounts", panel.LastSelectedTab);
            // The house's data card keeps its text left of the head portrait, not under it.
            GameObject card = panel.gameObject.GetComponentInChildren<DomainSummaryDataController>().gameObject;
            Assert.True(Corners(card.GetComponentsInChildren<TextRenderer>()[1].ContainerObject.transform)[2].x <= Corners(card.GetComponentInChildren<DecoratedPortraitController>().transform)[0].x);
            screen = run.Screen();
            Assert.Contains("\"Income this turn: ", screen);
            Assert.Contains("\"" + home.GetName() + ": wealth ", screen);
            Assert.Contains("; in 1 turn about ", screen);
            run.Do("click Slider(Clone)", "frames 2");
            Assert.Contains("; in 6 turns about ", run.Screen());

            run.Do("click Tabbed Sub Panels/TextStyledButtonController", "frames 2");
            Assert.Equal("Actions", panel.LastSelectedTab);
            Assert.Contains("\"Host a Feast\"", run.Screen());
        }
    }

    [Fact]
    public void ControlsTheEngineMovesKeepTheirChildInsideTheirWrapper()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            game.EntityViewManager.Focus(game.Game.GalaxyView.PlayerHouse);
            run.Do("frames 2");
            ExtendedBehaviour panel = game.PanelManager.LeftPanelController;

            // The Accounts tab holds a list, a slider and a ribbon; the wrapper moves, its child fills it.
            foreach (Component control in new Component[] { panel.gameObject.GetComponentInChildren<ExternalListController>(), panel.gameObject.GetComponentInChildren<ExternalSliderController>(), panel.gameObject.GetComponentInChildren<ExternalCharacterRibbonController>() })
            {
                ((IControlController)control).Rect = new UIRect(10, 20, 300, 40);
                Assert.Equal(Corners(control.transform), Corners(control.transform.GetChild(0)));
            }
        }
    }

    [Fact]
    public void TooltipsShowTextEntitiesAndDelayedTextFollowThePointerHideOnExitAndExpandOnClick()
    {
        string dead = null;
        using (var run = new ProgramRun(prepare: folder => dead = WriteSaveWithADeadFaction(folder)))
        {
            run.OpenMenu();
            run.Do("click Continue");
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            run.Do("frames 5", "click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            StarSystemView home = game.Game.GalaxyView.PlayerHomeSystem;
            CharacterView player = game.Game.GalaxyView.PlayerCharacter;

            // A text tooltip shows after the delay beside the pointer, and goes when the pointer leaves.
            run.Do("click " + home.GetName(), "frames 2", "hover Tabbed Sub Panels/Button", "frames 12");
            Assert.Contains("\"Who claims " + home.GetName() + ".\"", run.Screen());
            Assert.Equal(Input.mousePosition + new Vector3(16, -24, 0), Corners(GameObject.Find("Text Tooltip ()").transform)[1]);
            run.Do("hover [icon_investigator]", "frames 12");
            Assert.DoesNotContain("Who claims", run.Screen());
            Assert.Contains("\"The installations of " + home.GetName() + " at a glance.\"", run.Screen());
            run.Do("hover " + home.GetName(), "frames 2");
            Assert.Null(GameObject.Find("Text Tooltip ()"));

            // Entities: a character's link, a star system's card, a house's link, a fallen faction's link.
            run.Do("click [icon_importanceconcept]", "frames 2", "hover " + player.GetName(), "frames 12");
            Assert.NotNull(GameObject.Find("Character Tooltip (" + player.GetName() + ")"));
            run.Do("click " + home.GetName() + " Decorator/Symbols/Capital", "frames 2", "hover Star System Card (" + home.GetName() + ")", "frames 12");
            Assert.NotNull(GameObject.Find("Star System Tooltip (" + home.GetName() + ")"));
            // The unrest map mode takes the factions' names off the map, leaving the links.
            run.Do("click Left DomainPanelController/Header/Button (window_close_button)", "frames 2", "click [security]", "frames 2");
            run.Do("click " + home.GetName(), "frames 2", "hover " + home.Faction.GetName(), "frames 12");
            Assert.NotNull(GameObject.Find("Domain Tooltip (" + home.Faction.GetName() + ")"));
            run.Do("click " + dead, "frames 2");
            FactionView fallen = ((StarSystemView)game.EntityViewManager.LeftEntity).Faction;
            run.Do("hover " + fallen.GetName(), "frames 12");
            Assert.Contains("\"" + fallen.GetName() + " has fallen. " + fallen.LeadingHouse.GetName() + ", which led it, lives on.\"", run.Screen());

            // A delayed text: the tooltip of the house's feast waits for the engine to write the action's description.
            run.Do("click " + (int)System.Math.Floor(player.Wealth), "frames 2", "click Tabbed Sub Panels/TextStyledButtonController", "frames 2", "hover Host a Feast", "frames 12");
            Assert.NotNull(game.TooltipCanvas.GetComponentInChildren<DelayedTextTooltip>());
            Assert.Contains("\"Feast the members of your house: ", run.Screen());

            // A click on a link with a tooltip of its own shows that text in the message box.
            SecretView secret = game.Game.GalaxyView.KnownSecrets.First();
            run.Do("click Secrets", "frames 3", "click " + secret.EffectiveDiscoveryDifficulty.Text, "frames 3");
            string screen = run.Screen();
            Assert.Contains("\"Expanded Tooltip\"", screen);
            Assert.Contains("\"How hard the secret is to discover.", screen);

            // A skills bar that showed the player shows a dead child's own tooltips next.
            CharacterView child = game.Game.GalaxyView.VisibleCharacters.Single(c => !c.IsAlive);
            run.Do("click OK", "click Portrait (" + player.GetName() + ")", "frames 2", "click [people]", "frames 2", "click \"" + child.GetName() + "\"", "frames 2");
            Assert.Same(child, game.EntityViewManager.LeftEntity);
            run.Do("hover \"Skills Bar/Skill Marker\"", "frames 12");
            Assert.Contains("\"Administration: too young to tell.\"", run.Screen());
        }
    }

    [Fact]
    public void HoveringAnEntityLinkHighlightsTheLinksRelatedToItInOtherTexts()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            StarSystemView home = game.Game.GalaxyView.PlayerHomeSystem;
            CharacterView player = game.Game.GalaxyView.PlayerCharacter;
            string highlighted = "<#" + ColorLibrary.TextTooltippedClickableHovered.ToHex() + "><link>" + home.Faction.GetName();

            run.Do("click " + home.GetName(), "frames 2");
            TextRenderer capitalOf = game.PanelManager.LeftPanelController.GetComponentsInChildren<TextRenderer>().Single(t => t.text != null && t.text.Contains("Capital of"));
            Assert.DoesNotContain(highlighted, capitalOf.text);

            // The player's name in the quickbar's label: the player's faction lights up in the data card.
            run.Do("hover " + player.GetName(), "frames 2");
            Assert.Same(player, game.HoveredEntityManager.HoveredEntity);
            Assert.Contains(highlighted, capitalOf.text);

            run.Do("hover End Turn", "frames 2");
            Assert.Null(game.HoveredEntityManager.HoveredEntity);
            Assert.DoesNotContain(highlighted, capitalOf.text);
        }
    }

    [Fact]
    public void ADraggedEntityShowsItsCardUnderThePointerIsPinnedWhereDroppedAndUnpinnedWhenDraggedAway()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            StarSystemView home = game.Game.GalaxyView.PlayerHomeSystem;
            CharacterView player = game.Game.GalaxyView.PlayerCharacter;

            // The ruler's portrait dragged to the quickbar's second slot: when it lets go, the slot sees the
            // entity leave and its card centred under the pointer.
            run.Do("click " + home.GetName(), "frames 2");
            string cardUnderPointer = null;
            game.Quickbar.transform.Find("Slot (2)").gameObject.GetComponentInChildren<EntityDragListener>().EntityHoverExited += entity =>
                cardUnderPointer = entity.GetName() + " " + Centre(game.DragController.transform.Find("Entity Card (" + entity.GetName() + ")")) + " " + (Vector2)Input.mousePosition;
            run.Do("drag \"Portrait (" + player.GetName() + ")\" Slot (2)/Background Test", "frames 2");
            Assert.Matches("^" + player.GetName() + @" (\(.*\)) \1$", cardUnderPointer);
            Assert.Same(player, game.Quickbar[1]);

            // Dropped outside its slot, the pinned card tells the quickbar it was dragged away.
            run.Do("drag \"Slot (2)/Entity Card (" + player.GetName() + ")/Revised Character Card (" + player.GetName() + ")/Character Card (" + player.GetName() + ")\" End Turn", "frames 2");
            Assert.Null(game.Quickbar[1]);
        }
    }

    /// <summary>A saved game in which the faction holding the first known colonised system not the player's is dead, and so is the player's youngest child; returns that system.</summary>
    private static string WriteSaveWithADeadFaction(string folder)
    {
        var loader = new GameLoader();
        Game game = null;
        using (var created = new ManualResetEventSlim())
        {
            loader.GameCreated += (s, e) => { game = e.Game; created.Set(); };
            loader.CreateGame(new GameConfig { Seed = 4 });
            Assert.True(created.Wait(10000));
        }
        string saves = Path.Combine(folder, "Saves", "1.2");
        Directory.CreateDirectory(saves);
        string file = Path.Combine(saves, "Seed4.sav");
        game.Save(file);

        JsonNode save = JsonNode.Parse(File.ReadAllText(file));
        JsonNode world = save["World"];
        JsonNode system = world["Systems"].AsArray().First(s => (bool)s["IsKnown"] && (bool)s["IsColonized"]
            && world["Factions"].AsArray().Any(f => (int)f["ID"] == (int)s["FactionID"] && (string)f["Name"] != game.GalaxyView.PlayerFaction.GetName()));
        world["Factions"].AsArray().First(f => (int)f["ID"] == (int)system["FactionID"])["IsDead"] = true;
        // The player's youngest child has died.
        world["Characters"].AsArray().Last(c => c["ParentIDs"].AsArray().Any(id => (int)id == (int)world["PlayerCharacterID"]))["IsAlive"] = false;
        File.WriteAllText(file, save.ToJsonString());
        return (string)system["Name"];
    }

    private static Vector2 Centre(Transform transform)
    {
        Vector3[] corners = Corners(transform);
        return (corners[0] + corners[2]) / 2;
    }

    private static Vector3[] Corners(Transform transform)
    {
        Vector3[] corners = new Vector3[4];
        ((RectTransform)transform).GetWorldCorners(corners);
        return corners;
    }
}
