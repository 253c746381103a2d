using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Telmetra.StarDynasties.Engine;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The galaxy map, on the galaxy the engine stand-in builds from seed 4: home Caelum (capital) with
/// Elara, the free site Garnet, the rival's capital Orion, Jovis in the land of a faction the player
/// does not know, and Rigel, Vega and Hadar undiscovered.
/// </summary>
public class MapTests
{
    /// <summary>Saves the seed's new game where the main menu's Continue finds it.</summary>
    private static void WriteSave(string folder)
    {
        var loader = new GameLoader();
        Game game = null;
        using (var created = new ManualResetEventSlim())
        {
            loader.GameCreated += (sender, e) => { game = e.Game; created.Set(); };
            loader.CreateGame(new GameConfig { Seed = 4 });
            Assert.True(created.Wait(10000));
        }
        Directory.CreateDirectory(Path.Combine(folder, "Saves", "1.2"));
        game.Save(Path.Combine(folder, "Saves", "1.2", "Seed4.sav"));
    }

    /// <summary>Continues the saved game, closes its welcome and rests the pointer on the map.</summary>
    private static GameManager StartGame(ProgramRun run)
    {
        run.OpenMenu();
        run.Do("click Continue");
        run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
        run.Do("frames 5", "click OK", "hover Caelum", "frames 2");
        return Object.FindObjectOfType<GameManager>();
    }

    private static Vector3 CameraPosition => Object.FindObjectOfType<MapCameraMovement>().Camera.transform.position;

    [Fact]
    public void KnownSystemsShowAsStarsWithRankedLabelsAndLanesAndEmptyOnesFadeWhenFar()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            StartGame(run);
            string screen = run.Screen();
            Assert.Contains("Caelum: [star]", screen);
            Assert.Contains("Caelum Label: \"Caelum\"", screen);
            Assert.DoesNotContain("Rigel", screen);
            Assert.Equal(new[] { 16f, 14f, 12f }, new[] { "Caelum", "Elara", "Garnet" }.Select(s => Label(s).fontSize));
            Assert.Equal(Label("Caelum").color, Label("Elara").color);
            Assert.Equal(Color.white, Label("Jovis").color);
            Assert.Equal(11, GameObject.Find("Star Lanes").transform.childCount);
            Assert.True(GameObject.Find("Star Lane (Orion - Rigel)").activeInHierarchy);
            // A new colony takes a colony's label, not a second capital's.
            run.Do("rclick Garnet", "frames 3", "click Act", "frames 5", "click OK", "frames 5", "click OK", "frames 5");
            Assert.Equal(14f, Label("Garnet").fontSize);

            run.Do("key Q", "key Q", "key Q", "key Q", "key Q");
            Assert.Equal(0f, GameObject.Find("Jovis Decorator").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(1f, GameObject.Find("Elara Decorator").GetComponent<CanvasGroup>().alpha);
        }
    }

    private static TextMeshProUGUI Label(string system)
    {
        return GameObject.Find(system + " Label").GetComponent<TextMeshProUGUI>();
    }

    [Fact]
    public void MapModeButtonSwitchesTheLabelsAndTheTutorialCountsIt()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            GameManager gameManager = StartGame(run);
            // The first mode, factions, names each system's faction under it.
            string faction = "\"" + gameManager.Game.GalaxyView.PlayerCharacter.GetFaction().GetName() + "\"";
            Assert.Contains(faction, run.Screen());

            run.Do("click [security]", "frames 2");
            Assert.Equal("Unrest", gameManager.MapManager.MapMode.Icon.Text);
            Assert.DoesNotContain(faction, run.Screen());
            string file = Path.Combine(run.Folder, "counted.sav");
            gameManager.Game.Save(file);
            Assert.Contains("\"MapModeButton\": 1", File.ReadAllText(file));
        }
    }

    [Fact]
    public void ClickingAStarOrItsSymbolFocusesAndHoveringTheSymbolShowsItsTooltip()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            GameManager gameManager = StartGame(run);
            run.Do("click Garnet", "frames 2");
            Assert.Equal("Garnet", gameManager.EntityViewManager.LeftEntity.GetName());

            // Caelum's crown: the capital of the player's faction.
            run.Do("click Capital", "frames 2");
            Assert.Equal(gameManager.Game.GalaxyView.PlayerCharacter.GetFaction(), gameManager.EntityViewManager.LeftEntity);
            run.Do("hover Capital", "frames 30");
            Assert.Contains("\"Capital of " + gameManager.Game.GalaxyView.PlayerCharacter.GetFaction().GetName() + "\"", run.Screen());
        }
    }

    /// <summary>
    /// With popups set one step quieter, the turn's income waits as a notification at home.
    /// </summary>
    [Fact]
    public void UnreadUpdatesBadgeOpensThePanelThatClearsThem()
    {
        using (var run = new ProgramRun(prepare: folder =>
        {
            WriteSave(folder);
            ProgramRun.WritePreferences(folder, ("Popups_SettingsSetAtLeastOnce", 1), ("Popups_OverallImportanceLevel", -1));
        }))
        {
            StartGame(run);
            run.Do("click End Turn", "frames 10", "hover Caelum", "frames 2");
            Assert.Matches("Notifications Image: \\[icon_mapnotification\\]\\n\\s+Text Renderer: \"1\"", run.Screen());

            run.Do("hover Notifications Image", "frames 2");
            Assert.Contains(" collected ", run.Screen());
            Assert.Contains("\"Unread news\"", run.Screen());

            run.Do("click Clear List", "frames 2");
            Assert.DoesNotContain("Notifications Image", run.Screen());
            Assert.DoesNotContain("\"Clear Map\"", run.Screen());
        }
    }

    [Fact]
    public void CameraPansAndZoomsInsideTheBoundsNotOverTheUIAndGlidesToACentredSystem()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            StartGame(run);
            Vector3 start = CameraPosition;
            run.Do("key W", "key E");
            Assert.Equal(start.y + 37.5f, CameraPosition.y, 2);
            Assert.True(CameraPosition.z > start.z);

            for (int i = 0; i < 40; i++)
            {
                run.Do("key A");
            }
            Assert.Equal(MapCameraMovement.MinBounds.x, CameraPosition.x);

            Vector3 held = CameraPosition;
            run.Do("hover End Turn", "key D");
            Assert.Equal(held, CameraPosition);

            run.Do("rclick Garnet", "frames 2", "click Centre in Map", "frames 40");
            Vector3 garnet = GameObject.Find("Stars").transform.Find("Garnet").position;
            Assert.Equal(garnet.x, CameraPosition.x, 2);
            Assert.Equal(garnet.y, CameraPosition.y, 2);
        }
    }

    [Fact]
    public void HighlightedSystemsFollowTheEnginesStarSystemChoice()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            StartGame(run);
            // Travel, from the player's own context actions.
            run.Do("rclick face", "frames 2", "click Act", "frames 2");
            Assert.Equal(new[] { false, true, true, true }, new[] { "Caelum", "Elara", "Garnet", "Orion" }.Select(IsHighlighted));

            run.Do("click Garnet", "frames 2");
            Assert.False(IsHighlighted("Garnet"));
        }
    }

    private static bool IsHighlighted(string system)
    {
        return GameObject.Find("Stars").transform.Find(system + "/Highlight").gameObject.activeSelf;
    }

    /// <summary>
    /// A lane between two known systems colours each half by its end's faction, and only by one the
    /// player knows: Jovis's half of Garnet - Jovis keeps the neutral grey.
    /// </summary>
    [Fact]
    public void LaneHalfTowardsAnUnknownFactionKeepsTheNeutralColour()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            StartGame(run);
            var lane = GameObject.Find("Star Lane (Garnet - Jovis)").transform.parent.GetComponent<StarLaneController>();
            var colors = (List<Color32>)typeof(StarLaneController).GetField("ColorList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lane);
            Assert.NotEqual((Color32)lane.NonFactionColor, colors[0]);
            Assert.Equal((Color32)lane.NonFactionColor, colors[2]);
        }
    }

    /// <summary>
    /// A label hidden with its star (undiscovered Vega) gets its background panel back when the star
    /// shows: colonies at Garnet, then at Jovis, bring their neighbour Vega into view.
    /// </summary>
    [Fact]
    public void LabelShownAgainGetsItsBackgroundPanelBack()
    {
        using (var run = new ProgramRun(prepare: WriteSave))
        {
            StartGame(run);
            Assert.Null(GameObject.Find("Vega Decorator"));
            run.Do("rclick Garnet", "frames 3", "click Act", "frames 5", "click OK", "frames 5", "click OK", "frames 5");
            run.Do("rclick Jovis", "frames 3", "click Act", "frames 5", "click OK", "frames 5", "click OK", "frames 5");
            Assert.Contains("Vega Label: \"Vega\"", run.Screen());
            Assert.True(GameObject.Find("Vega Decorator").transform.Find("Background Panel").gameObject.activeSelf);
        }
    }
}
