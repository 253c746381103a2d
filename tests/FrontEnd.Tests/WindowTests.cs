/*
 * Each test starts a new game through ProgramRun, drives it with typed commands such as click,
 * hover and frames, then checks the text dump from Screen, the printed log returned by Do, and
 * game objects found in the scene. The tests share no state: each one builds its own run and
 * dismisses the opening dialog with "click OK" before using any window. Three private helpers sit
 * at the end. IsChecked reads toggle state from the dump. Icon and HoverOver reach a secret row's
 * icons by sending pointer events straight to them, because a typed command cannot single those
 * icons out.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using Xunit;

/// <summary>The codex, contacts, secrets, victory and message windows in a running game.</summary>
public class WindowTests
{
    [Fact]
    public void CodexListsTopicsByTitleAndShowsThePickedOneInPlaceOfOtherWindows()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            // Contacts is opened first so that the missing "Order By" text after the codex opens
            // shows that the topic took Contacts' place.
            run.Do("click OK", "frames 3", "click Contacts", "frames 3");

            // The HUD's happiness indicator opens its topic with a click sound, and hides Contacts.
            string printed = run.Do("click Happy", "frames 3");
            string screen = run.Screen();
            Assert.Contains("Playing effect separately ButtonClick", printed);
            Assert.Contains("\"Codex: Happiness\"", screen);
            Assert.DoesNotContain("\"Order By\"", screen);
            // Sorted by title: "About the Codex" (id codex) comes before "Action Points" (id ap).
            Assert.True(screen.IndexOf("\"About the Codex\"") < screen.IndexOf("\"Action Points\""));

            run.Do("click \"Action Points\"", "frames 3");
            screen = run.Screen();
            Assert.Contains("\"Codex: Action Points\"", screen);
            Assert.Contains("[icon_ap]", screen);
            Assert.Contains("\"Each action costs one action point.", screen);
            Assert.Contains("See also: Happiness.\"", screen);
        }
    }

    [Fact]
    public void ContactsOrderTogglesActAsOneGroupAndAFilterPairNarrowsTheList()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3", "click Contacts", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            var contacts = Object.FindObjectOfType<ContactsPanelController>();
            var visible = game.Game.GalaxyView.VisibleCharacters.ToList();
            // The panel holds one item per visible character. Rank is the starting order, so the
            // highest-ranked character's name has to be on screen.
            Assert.Equal(visible.Count, contacts.GetNumItems());
            Assert.Contains("\"" + visible.OrderByDescending(c => c.SocialRank).First().GetName() + "\"", run.Screen());

            run.Do("click Age", "frames 2");
            Assert.True(IsChecked(run, "Age"));
            Assert.False(IsChecked(run, "Rank"));
            // A second click on the checked order keeps it: an order is always chosen.
            run.Do("click Age", "frames 2");
            Assert.True(IsChecked(run, "Age"));

            // Female is checked and then Male. Male ends up alone as checked, so the pair works as
            // one choice, and the count then matches only the male characters.
            run.Do("click Female", "frames 2", "click Male", "frames 2");
            Assert.True(IsChecked(run, "Male"));
            Assert.False(IsChecked(run, "Female"));
            Assert.Equal(visible.Count(c => c.Sex == BiologicalSex.Male), contacts.GetNumItems());
            Assert.DoesNotContain("\"" + visible.First(c => c.Sex == BiologicalSex.Female).GetName() + "\"", run.Screen());
        }
    }

    [Fact]
    public void SecretsWindowShowsTheKnownSecretsWithTheirTooltipsAndCards()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3", "click Secrets", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            // First throws if the new game starts with no known secret, so the scenario must give
            // the player at least one.
            SecretView secret = game.Game.GalaxyView.KnownSecrets.First();
            string screen = run.Screen();
            Assert.Contains("\"Known Secrets\"", screen);
            Assert.Contains("\"" + secret + "\"", screen);
            Assert.Contains("\"" + secret.ChanceText + "\"", screen);

            // The difficulty text itself is the hover target. The 30 frames give its tooltip time
            // to appear before the screen is read, the same wait HoverOver uses.
            run.Do("hover " + secret.EffectiveDiscoveryDifficulty.Text, "frames 30");
            Assert.Contains("\"How hard the secret is to discover.", run.Screen());

            // No typed command tells the row's icons from the HUD's alike ones, so the pointer is sent to the row's.
            GameObject row = GameObject.Find("SecretItem");
            Assert.Contains("\"Known to:", HoverOver(run, Icon(row, "people")));
            Assert.Contains(secret.Perpetrators.First().GetName(), HoverOver(run, Icon(row, "balance")));

            // A row shows character cards named after the people in the secret. The first
            // perpetrator and the first victim must each have one.
            var cards = row.GetComponentsInChildren<RevisedCharacterCardController>().Select(c => c.name).ToList();
            Assert.Contains("Revised Character Card (" + secret.Perpetrators.First().GetName() + ")", cards);
            Assert.Contains("Revised Character Card (" + secret.Victims.First().GetName() + ")", cards);
        }
    }

    [Fact]
    public void VictoryWindowChartsEveryStatButStudentsWithItsOwnTooltip()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3");
            // Before any turn has ended, the window only reports that data is missing. The charts
            // appear after EndTurn.
            Assert.Contains("\"Not enough data yet.", run.Do("click Victory", "frames 3", "screen"));

            run.Do("click OK", "frames 3");
            run.EndTurn();
            run.Do("click Victory", "frames 3", "hover Score", "frames 30");
            string screen = run.Screen();
            foreach (string title in new[] { "Score", "Power", "Bloodline", "Income", "Stability", "Territory", "Happiness" })
            {
                Assert.Contains("\"" + title + "\"", screen);
            }
            Assert.DoesNotContain("\"Not enough data yet.", screen);
            Assert.Contains("\"" + Parameters.GetString("Graphs.Score.Tooltip") + "\"", screen);

            // Each chart keeps the stat it was made for: Students has none, and no stat has two.
            FieldInfo statType = typeof(GraphController).GetField("StatType", BindingFlags.NonPublic | BindingFlags.Instance);
            var stats = Object.FindObjectOfType<ProgressGraphsController>().GetComponentsInChildren<GraphController>().Select(g => (ProgressStatType)statType.GetValue(g)).ToList();
            Assert.DoesNotContain(ProgressStatType.Students, stats);
            // If the count is unchanged after Distinct, no two charts share a stat. For example,
            // seven charts must give seven different values.
            Assert.Equal(stats.Count, stats.Distinct().Count());
        }
    }

    [Fact]
    public void ClickedTooltipLinkOpensInTheMessageBoxAndItsCodexLinkOpensTheTopic()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.Do("click OK", "frames 3", "click Secrets", "frames 3");
            GameManager game = Object.FindObjectOfType<GameManager>();
            string difficulty = game.Game.GalaxyView.KnownSecrets.First().EffectiveDiscoveryDifficulty.Text;

            // The click pins the difficulty tooltip in the Expanded Tooltip box. The hover over
            // End Turn afterwards checks that the box stays up when the pointer moves elsewhere,
            // and that it has replaced the secrets window.
            run.Do("click " + difficulty, "frames 3", "hover \"End Turn\"", "frames 3");
            string screen = run.Screen();
            Assert.Contains("\"Expanded Tooltip\"", screen);
            Assert.Contains("\"How hard the secret is to discover. A spymaster's Security helps.", screen);
            Assert.DoesNotContain("\"Known Secrets\"", screen);

            // Security is a link inside the pinned text. Following it opens its codex topic and
            // closes the box.
            run.Do("click Security", "frames 3");
            screen = run.Screen();
            Assert.Contains("\"Codex: Security\"", screen);
            Assert.DoesNotContain("\"Expanded Tooltip\"", screen);
        }
    }

    /// <summary>
    /// The pattern needs a "Toggle: [x]" line followed directly by the text renderer line holding
    /// exactly this label. An unchecked toggle or a different label nearby does not match.
    /// </summary>
    private static bool IsChecked(ProgramRun run, string label)
    {
        return Regex.IsMatch(run.Screen(), @"Toggle: \[x\]\n\s*Text Renderer: """ + label + @"""\n");
    }

    /// <summary>
    /// Returns the first image under the row whose sprite has this name. First throws if none
    /// matches, and images without a sprite are skipped.
    /// </summary>
    private static GameObject Icon(GameObject row, string sprite)
    {
        return row.GetComponentsInChildren<UnityEngine.UI.Image>().First(i => i.sprite != null && i.sprite.name == sprite).gameObject;
    }

    /// <summary>
    /// Sends pointer-enter, waits 30 frames and captures the screen, then sends pointer-exit and
    /// waits two frames so the tooltip is gone before the next hover. The screen returned is the
    /// one captured while the pointer was over the target.
    /// </summary>
    private static string HoverOver(ProgramRun run, GameObject target)
    {
        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        UnityEngine.EventSystems.ExecuteEvents.Execute(target, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
        run.Do("frames 30");
        string screen = run.Screen();
        UnityEngine.EventSystems.ExecuteEvents.Execute(target, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerExitHandler);
        run.Do("frames 2");
        return screen;
    }
}
