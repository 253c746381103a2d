/*
 * Builds a row of five skill markers, each an icon with a score, and fills them from a character's
 * visible skills. Awake creates the markers in a fixed order and indexes them by skill name. Set
 * stores the character, spreads the markers over a width that is larger for the player character,
 * then calls UpdateContents, which refreshes each visible skill's tooltip, icon tint and score.
 * Clicking a marker opens its codex topic.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class CharacterSkillsBarController : GalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// Default bar size; each skill cell is 24 + 38 = 62 wide and 32 high.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(345f, 32f);
    private static readonly Vector2 IconSize = new Vector2(24f, 24f);
    private static readonly Vector2 TextSize = new Vector2(38f, Size.y);
    private static readonly Vector2 SkillSize = new Vector2(IconSize.x + TextSize.x, Math.Max(IconSize.y, TextSize.y));

    /// <summary>
    /// Resize divides the width by this count, so it must match the number of markers Awake adds.
    /// </summary>
    private const float NumSkills = 5f;

    private TooltipController TooltipController;
    private CharacterView Character;

    /// <summary>
    /// Keyed by skill name; UpdateMarker looks up skill.Name here, so every skill it receives must
    /// use one of the five keys added in Awake.
    /// </summary>
    private Dictionary<string, GameObject> MarkerObjects = new Dictionary<string, GameObject>();
    private Dictionary<string, TextRenderer> ScoreTexts = new Dictionary<string, TextRenderer>();
    private List<GameObject> MarkerList = new List<GameObject>();
    /// <summary>
    /// Icons in creation order; UpdateMarker indexes this list by the numeric HouseRole, so the
    /// order in Awake must follow the roles' values.
    /// </summary>
    private List<Image> IconList = new List<Image>();

    private void Awake()
    {
        name = "Skills Bar";

        TooltipController = gameObject.AddComponent<TooltipController>();

        TextRenderer scoreText;

        // Administration - 0, Military - 1, Diplomacy - 2
        MarkerObjects["Administration"] = AddSkillMarker(0, "administration", "administration", out scoreText);
        MarkerList.Add(MarkerObjects["Administration"]);
        ScoreTexts["Administration"] = scoreText;

        MarkerObjects["Military"] = AddSkillMarker(1, "icon_military_revised", "military", out scoreText);
        MarkerList.Add(MarkerObjects["Military"]);
        ScoreTexts["Military"] = scoreText;
        
        MarkerObjects["Diplomacy"] = AddSkillMarker(2, "diplomacy", "diplomacy", out scoreText);
        MarkerList.Add(MarkerObjects["Diplomacy"]);
        ScoreTexts["Diplomacy"] = scoreText;
        
        MarkerObjects["Security"] = AddSkillMarker(3, "security", "security", out scoreText);
        MarkerList.Add(MarkerObjects["Security"]);
        ScoreTexts["Security"] = scoreText;
        
        MarkerObjects["Technology"] = AddSkillMarker(4, "technology", "technology", out scoreText);
        MarkerList.Add(MarkerObjects["Technology"]);
        ScoreTexts["Technology"] = scoreText;
    }

    public void InitializeCharacterSkillsBarController(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
        TooltipController.InitializeTooltipController(gameManager);
    }

    /// <summary>
    /// Character must already be set through Set, since every visible skill is read from it.
    /// </summary>
    public override void UpdateContents()
    {
        base.UpdateContents();

        foreach (var skill in Character.VisibleSkills)
        {
            UpdateMarker(skill);
        }
    }

    public void Set(CharacterView character)
    {
        Character = character;

        const float HomeWidth = 380f;

        // The player character's bar is 380 wide; every other character uses the default 345.
        Resize(character.IsPlayerCharacter ? HomeWidth : Size.x);

        UpdateContents();
    }

    private void Resize(float width)
    {
        // Spare width is split over the four gaps: (345 - 5 × 62) / 4 = 8.75, so markers start at
        // 0, 70.75, 141.5, 212.25 and 283 and the last ends at 345; at 380 the gap is 17.5.
        var spacing = (width - (SkillSize.x * NumSkills)) / (NumSkills - 1f);
        for (var i = 0; i < MarkerList.Count; ++i)
        {
            MarkerList[i].SetPositionInFixedParent(new Rect((SkillSize.x + spacing) * i, 0f, SkillSize.x, SkillSize.y));
        }
    }

    private GameObject AddSkillMarker(int offset, string iconID, string codexTopicID, out TextRenderer scoreText)
    {
        var marker = UIFactory.CreateEmpty("Skill Marker", gameObject);
        // Clicking anywhere on the marker opens the codex topic passed in for this skill.
        marker.gameObject.GetAddComponent<PointerClickHandler>().PointerClicked += (s, ed) =>
        {
            GameManager.Codex.NavigateToLoud(codexTopicID);
        };

        var icon = UIFactory.CreateWithComponent<Image>("Icon", marker);
        // Offset by (32 - 24) × 0.5 = 4 so the icon is centred vertically in the 32-high cell.
        icon.gameObject
            .SetPositionInFixedParent(new Rect(0f, (SkillSize.y - IconSize.y) * 0.5f, IconSize.x, IconSize.y));
        icon.sprite = MainManager.ResourceManager.GetImage(iconID);
        IconList.Add(icon);

        scoreText = TextRenderer.CreateWithinContainer(marker);
        // The score starts right after the 24-wide icon and fills the remaining 38 units.
        scoreText.ContainerObject.SetPositionInFixedParent(new Rect(IconSize.x, 0f, TextSize.x, TextSize.y));
        scoreText.InitializeTextRenderer(null, TextType.ContentTextSmall, TextAlignmentOptions.Left);
        scoreText.margin = new Vector4(4f, 0f, 0f, 0f);

        return marker;
    }

    /// <summary>
    /// A hidden character gets only an unknown tooltip and a "?" score; a visible child gets a
    /// child-specific tooltip but still shows its level.
    /// </summary>
    private void UpdateMarker(CharacterView.CharacterSkill skill)
    {
        if (Character.IsVisible)
        {
            LazyText tooltip;
            if (Character.IsAdult)
            {
                // The adult tooltip holds the name and level, the skill's description, a note if
                // it is the best skill, the base level followed by its modifiers when any exist,
                // then a click hint for the lowercased skill name.
                tooltip = LazyText.Get(skill.DisplayName, ": ");
                tooltip.AppendInColor(ColorLibrary.NeutralValue.ToColor(), skill.Level.ToString("n0"));
                tooltip.Append(Environment.NewLine);
                tooltip.Append(Environment.NewLine, Parameters.GetInvariant("CharacterPanel.Skills." + skill.Name + ".Tooltip"));
                if (Character.BestRole == skill.HouseRole)
                {
                    tooltip.Append(
                        Environment.NewLine + Environment.NewLine,
                        Parameters.GetString("CharacterSummary.SkillsBar.BestSkill")
                    );
                }

                if (!skill.Modifiers.IsEmpty)
                {
                    tooltip.Append(Environment.NewLine + Environment.NewLine +
                                   Parameters.GetString("CharacterSummary.SkillsBar.BaseLabel")).AppendNeutral(
                        skill.BaseLevel);
                    tooltip.Append(skill.Modifiers);
                }

                tooltip.AppendClickForTopic(skill.Name.ToLower());
            }
            else
            {
                tooltip = LazyText.Get(string.Format(Parameters.GetString("CharacterSummary.SkillsBar.Child.Unknown"), skill.DisplayName));
            }
            TooltipController.SetTooltipText(MarkerObjects[skill.Name], tooltip);

            // Only the icon of the character's best role takes that role's color; the rest are
            // reset to white so a highlight left by a previous character does not linger.
            if (skill.HouseRole == Character.BestRole)
            {
                IconList[(int) skill.HouseRole].color = ColorLibrary.GetColor(skill.HouseRole).ToColor();
            }
            else
            {
                IconList[(int) skill.HouseRole].color = Color.white;
            }

            ScoreTexts[skill.Name].SetText(LazyText.Get(skill.Level.ToString("n0")),
                ColorLibrary.TextDarker.ToColor());
        }
        else
        {
            TooltipController.SetTooltipText(MarkerObjects[skill.Name],
                LazyText.Get(string.Format(Parameters.GetString("CharacterSummary.SkillsBar.Unknown"), skill.DisplayName)));

            ScoreTexts[skill.Name].SetText(LazyText.Get("?"), ColorLibrary.TextNormal.ToColor());
        }
    }
}
