/*
 * Builds a fixed-size window of notification popup settings, with three captions and three
 * labelled dropdowns: relationships, house members and overall. Awake lays out every element once
 * in a single column and subscribes the change handlers. UpdateContents loads the dropdowns from
 * the galaxy view's three importance modifiers. Each handler writes the chosen modifier back to
 * both the galaxy view and Settings, marks the settings as set at least once, and refreshes the
 * left panel when one exists. The dropdowns report display strings, so each modifier is the chosen
 * string's index in its option list minus a fixed offset.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Sprites;
using UnityEngine.UI;

namespace Telmetra.StarDynasties.Engine.UI
{
    // ====================================================================
    //
    // ====================================================================
    internal class UpdatePopupsSettingsWindowController : TopLevelWindowController
    {
        private static readonly Vector2 DropdownSize = new Vector2(100, 32);
        private static readonly Vector2 LabelSize = new Vector2(140, 32);
        private static readonly Vector4 LabelMargin = new Vector4(4, 4, 4, 4);
        private static readonly Vector2 Spacing = new Vector2(0, 8);
        private static readonly float IntroHeight = 96;
        /// <summary>
        /// Width is the label plus the dropdown plus the gap plus the inherited Margin's x and z.
        /// Height is 310 + 96 * 2 + 8 * 2 - 10 = 508.
        /// </summary>
        private static readonly Vector2 Size = new Vector2(LabelSize.x + DropdownSize.x + Spacing.x + Margin.x + Margin.z, 310 + (IntroHeight * 2) + (Spacing.y * 2) - 10);
        
        private DropdownController OverallDropdown;
        private DropdownController HouseDropdown;
        private DropdownController RelationshipsDropdown;

        /// <summary>
        /// These are in order from lowest to highest, so indices 0 to 4 stand for overall modifiers
        /// -2 to 2.
        /// </summary>
        private readonly List<string> OverallOptionList = new List<string>() { Parameters.GetString("NotificationSettings.Overall.Lowest"), Parameters.GetString("NotificationSettings.Overall.Low"), Parameters.GetString("NotificationSettings.Overall.Normal"), Parameters.GetString("NotificationSettings.Overall.High"), Parameters.GetString("NotificationSettings.Overall.Highest") };
        /// <summary>
        /// Shared by the house and relationships dropdowns; indices 0 to 2 stand for modifiers -1
        /// to 1.
        /// </summary>
        private readonly List<string> OptionList = new List<string>() { Parameters.GetString("NotificationSettings.Option.Less"), Parameters.GetString("NotificationSettings.Option.Normal"), Parameters.GetString("NotificationSettings.Option.More") };

        // ====================================================================
        //
        // ====================================================================
        protected override void Awake()
        {
            base.Awake();

            SetTitle(Parameters.GetString("NotificationSettings.Title"));
            IsDarkBackground = true;

            // Elements are stacked from y 0: the first caption spans 0 to 96, the labels sit at
            // 104 and 144, the second caption spans 184 to 280, the third label sits at 298, and
            // the last caption starts at 338.
            var intro1 = TextRenderer.CreateWithinContainer(Content);
            // Captions span the full content width, which is the window width minus the margin
            // sides.
            var intro1Rect = new Rect(0, 0, Size.x - Margin.x - Margin.z, IntroHeight);
            UIFactory.SetPositionInFixedParent(intro1.ContainerObject, intro1Rect);
            intro1.InitializeTextRenderer(null, TextType.Caption, TMPro.TextAlignmentOptions.BottomLeft, LazyText.Get(Parameters.GetString("NotificationSettings.InfoText.MarkNPCs")), TextLinkMode.Inactive);
            intro1.margin = LabelMargin;

            var label1 = TextRenderer.CreateWithinContainer(Content);
            var label1Rect = new Rect(0, intro1Rect.yMax + Spacing.y, LabelSize.x, LabelSize.y);
            UIFactory.SetPositionInFixedParent(label1.ContainerObject, label1Rect);
            label1.InitializeTextRenderer(null, TextType.Body, TMPro.TextAlignmentOptions.Right, LazyText.Get(Parameters.GetString("NotificationSettings.RelativesLabel")), TextLinkMode.Inactive);
            label1.margin = LabelMargin;

            // The dropdown sits on the first label's row, directly to its right at x 140, since
            // Spacing.x is 0.
            RelationshipsDropdown = UIFactory.CreateWithComponent<DropdownController>(Content);
            RelationshipsDropdown.SetValues(OptionList);
            var relationshipDropdownRect = new Rect(label1Rect.xMax + Spacing.x, label1Rect.yMin, DropdownSize.x, DropdownSize.y);
            UIFactory.SetPositionInFixedParent(RelationshipsDropdown.gameObject, relationshipDropdownRect);
            RelationshipsDropdown.ValueChanged += RelationshipsDropdown_ValueChanged;

            var label2 = TextRenderer.CreateWithinContainer(Content);
            var label2Rect = new Rect(label1Rect.xMin, label1Rect.yMax + Spacing.y, LabelSize.x, LabelSize.y);
            UIFactory.SetPositionInFixedParent(label2.ContainerObject, label2Rect);
            label2.InitializeTextRenderer(null, TextType.Body, TMPro.TextAlignmentOptions.Right, LazyText.Get(Parameters.GetString("NotificationSettings.HouseMembersLabel")), TextLinkMode.Inactive);
            label2.margin = LabelMargin;

            HouseDropdown = UIFactory.CreateWithComponent<DropdownController>(Content);
            HouseDropdown.SetValues(OptionList);
            var houseDropdownRect = new Rect(label2Rect.xMax + Spacing.x, label2Rect.yMin, DropdownSize.x, DropdownSize.y);
            UIFactory.SetPositionInFixedParent(HouseDropdown.gameObject, houseDropdownRect);
            HouseDropdown.ValueChanged += HouseDropdown_ValueChanged;

            var intro2 = TextRenderer.CreateWithinContainer(Content);
            var intro2Rect = new Rect(0, houseDropdownRect.yMax + Spacing.y, Size.x - Margin.x - Margin.z, IntroHeight);
            UIFactory.SetPositionInFixedParent(intro2.ContainerObject, intro2Rect);
            intro2.InitializeTextRenderer(null, TextType.Caption, TMPro.TextAlignmentOptions.BottomLeft, LazyText.Get(Parameters.GetString("NotificationSettings.InfoText.ConfigureByCharKind")), TextLinkMode.Inactive);
            intro2.margin = LabelMargin;

            var label3 = TextRenderer.CreateWithinContainer(Content);
            // The gap above this label is 10 more than the usual 8, and the caption after it is 10
            // shorter than the others.
            var label3Rect = new Rect(intro2Rect.xMin, intro2Rect.yMax + Spacing.y + 10, LabelSize.x, LabelSize.y);
            UIFactory.SetPositionInFixedParent(label3.ContainerObject, label3Rect);
            label3.InitializeTextRenderer(null, TextType.Body, TMPro.TextAlignmentOptions.Right, LazyText.Get(Parameters.GetString("NotificationSettings.VolumeLabel")), TextLinkMode.Inactive);
            label3.margin = LabelMargin;

            OverallDropdown = UIFactory.CreateWithComponent<DropdownController>(Content);
            OverallDropdown.SetValues(OverallOptionList);
            var overallDropdownRect = new Rect(label3Rect.xMax + Spacing.x, label3Rect.yMin, DropdownSize.x, DropdownSize.y);
            UIFactory.SetPositionInFixedParent(OverallDropdown.gameObject, overallDropdownRect);
            OverallDropdown.ValueChanged += OverallDropdown_ValueChanged;

            var intro3 = TextRenderer.CreateWithinContainer(Content);
            var intro3Rect = new Rect(0, label3Rect.yMax + Spacing.y, Size.x - Margin.x - Margin.z, IntroHeight - 10);
            UIFactory.SetPositionInFixedParent(intro3.ContainerObject, intro3Rect);
            intro3.InitializeTextRenderer(null, TextType.Caption, TMPro.TextAlignmentOptions.BottomLeft, LazyText.Get(Parameters.GetString("NotificationSettings.InfoText.ConfigurePopups")), TextLinkMode.Inactive);
            intro3.margin = LabelMargin;

            // DONT DO AFTER GEOMETRY IS ORDERED
            UIFactory.SetSize(gameObject, Size);
        }

        // ====================================================================
        // 
        // ====================================================================
        public void InitializeUpdatePopupsSettingsWindowController(GameManager gameManager)
        {
            InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true);
        }

        // ====================================================================
        // 
        // ====================================================================
        public override void UpdateContents()
        {
            // The base update runs before the dropdown values are set.
            base.UpdateContents();

            // Modifiers are shifted into dropdown indices. The overall modifier gets +2 (-2 to 2
            // becomes 0 to 4), so -1 selects the second entry. House and kin modifiers get +1 (-1
            // to 1 becomes 0 to 2).
            OverallDropdown.Value = GameManager.Game.GalaxyView.OverallImportanceModifier + 2;
            HouseDropdown.Value = GameManager.Game.GalaxyView.HouseMembersImportanceModifier + 1;
            RelationshipsDropdown.Value = GameManager.Game.GalaxyView.KinImportanceModifier + 1;
        }

        // ====================================================================
        // 
        // ====================================================================
        private void OverallDropdown_ValueChanged(string obj)
        {
            // The chained assignment stores one value in both Settings and the galaxy view; the
            // fourth entry (index 3) gives 3 - 2 = 1.
            Settings.Popups_OverallImportanceModifier = GameManager.Game.GalaxyView.OverallImportanceModifier = OverallOptionList.IndexOf(obj) - 2;
            // Any change at all sets this flag.
            Settings.Popups_SettingsSetAtLeastOnce = true;
            // The left panel's contents are refreshed after each change, and nothing happens when
            // no left panel exists.
            if(GameManager.PanelManager.LeftPanelController != null)
                (GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
        }

        // ====================================================================
        // 
        // ====================================================================
        private void HouseDropdown_ValueChanged(string obj)
        {
            // Maps the first option to -1, the middle one to 0 and the last one to 1, stored in
            // both places.
            Settings.Popups_HouseMembersImportanceModifier = GameManager.Game.GalaxyView.HouseMembersImportanceModifier = OptionList.IndexOf(obj) - 1;
            Settings.Popups_SettingsSetAtLeastOnce = true;
            if (GameManager.PanelManager.LeftPanelController != null)
                (GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
        }

        // ====================================================================
        // 
        // ====================================================================
        private void RelationshipsDropdown_ValueChanged(string obj)
        {
            // Uses the same index minus 1 mapping as the house dropdown, here for the kin
            // modifier.
            Settings.Popups_KinImportanceModifier = GameManager.Game.GalaxyView.KinImportanceModifier = OptionList.IndexOf(obj) - 1;
            Settings.Popups_SettingsSetAtLeastOnce = true;
            if (GameManager.PanelManager.LeftPanelController != null)
                (GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
        }

    }
}
