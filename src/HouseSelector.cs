/*
 * A new-game panel component lays out controls for the player's house: a faction name field, which
 * gets a gender dropdown only when the language is Russian, a flag card with arrow buttons for
 * colour and emblem, and a house name field. Awake builds and positions every control once, and
 * NewGame then picks a random colour and emblem and clears the custom-name flags.
 * OnCharacterLastNameChanged fills both name fields from the character's last name until the user
 * types in them. Subscribers hear about colour changes and name edits through the two events. A
 * separate extension method maps a mod's metadata and Steam Workshop item state to a ModState.
 */
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Simulation.Core.Names;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Created for New Game panel. It consists of a label and text input for house name, an emblem with arrows to cycle through which one to use,
/// </summary>
internal class HouseSelector : ExtendedBehaviour
{
    /// <summary>
    /// View data shown on the flag card: indices into the colour and emblem lists, plus the
    /// HouseFlag built from them.
    /// </summary>
    internal class HouseConfig : IDomainView
    {
        public int HouseColorID;
        public int EmblemID;
        public HouseFlag Flag { get; set; }
        public HouseType HouseType
        {
            get
            {
                // Fixed, because the selector only configures the player's house.
                return HouseType.Player;
            }
        }
    }

    private TextRenderer TitleText;

    private TextRenderer HouseNameLabel;
    public InputFieldController HouseNameInput;

    private TextRenderer HouseEmblemLabel;
    private DomainCardBaseController HouseEmblem;
    private IconStyledButtonController HouseEmblemLeftButton;
    private IconStyledButtonController HouseEmblemRightButton;

    private IconStyledButtonController HouseColorLeftButton;
    private IconStyledButtonController HouseColorRightButton;

    private TextRenderer FactionNameLabel;
    private DropdownController FactionNameGenderDropdown;
    public InputFieldController FactionNameInput;

    private TooltipController TooltipController;

    /// <summary>
    /// Shared by the initial colour and emblem choice and by the seed passed for faction name
    /// generation.
    /// </summary>
    private System.Random Random = new System.Random();

    // If house name or faction name have been set by user input, we mustn't overwrite; otherwise, we must keep these set based on the character's lastname
    private bool IsHouseNameCustom = false;
    private bool IsFactionNameCustom = false;

    /// <summary>
    /// Null until NewGame runs, and replaced by a new object on each NewGame. The arrow handlers
    /// dereference it, so NewGame must run before any arrow click.
    /// </summary>
    public HouseConfig Config { get; private set; }

    /// <summary>
    /// Maps dropdown indices to genders in the order of the "M", "F", "N" list built in Awake.
    /// Without a dropdown, or with an index outside 0 and 1, the getter gives Neuter.
    /// </summary>
    public LanguageGender FactionNameGender
    {
        get
        {
            if (FactionNameGenderDropdown != null)
            {
                if (FactionNameGenderDropdown.Value == 0)
                {
                    return LanguageGender.Masculine;
                }
                else if (FactionNameGenderDropdown.Value == 1)
                {
                    return LanguageGender.Feminine;
                }
                else
                {
                    return LanguageGender.Neuter;
                }
            }
            else
            {
                return LanguageGender.Neuter;
            }
        }
        // Setting the gender is silently ignored when no dropdown exists, so outside Russian only
        // the getter's Neuter default applies.
        private set
        {
            if (FactionNameGenderDropdown != null)
            {
                if (value == LanguageGender.Masculine)
                {
                    FactionNameGenderDropdown.Value = 0;
                }
                else if (value == LanguageGender.Feminine)
                {
                    FactionNameGenderDropdown.Value = 1;
                }
                else
                {
                    FactionNameGenderDropdown.Value = 2;
                }
            }
        }
    }

        // Parameters
        private static Vector2 Spacing = new Vector2(6f, 4f);
        private static Vector2 LabelSize = new Vector2(64f, 32f);
        private static Vector2 DropdownSize = new Vector2(46f, 32f);
        private static Vector2 InputSize = new Vector2(192f, 32f);
        /// <summary>
        /// Leaves room for the dropdown and a 2 px gap inside the normal input width: 192 - 46 - 2
        /// = 144.
        /// </summary>
        private static Vector2 InputSmallSize = new Vector2(InputSize.x - DropdownSize.x - 2, 32f);
        private static Vector2 EmblemButtonSpacing = new Vector2(4f, 4f);
        private static Vector2 EmblemButtonSize = new Vector2(24f, 65f);
        private static Vector2 EmblemSize = new Vector2(134f, 134f);

        private static readonly Vector2 TitleSize = new Vector2(LabelSize.x + Spacing.x + InputSize.x, 32f);

        /// <summary>
        /// Works out to 64 + 6 + 192 = 262 wide and 32 * 2 + 134 + 32 + 4 * 3 = 242 tall, which
        /// matches the bottom of the title row placed in Awake.
        /// </summary>
        public static Vector2 Size = new Vector2(LabelSize.x + Spacing.x + InputSize.x, InputSize.y * 2 + EmblemSize.y + TitleSize.y + Spacing.y * 3);

        /// <summary>
        /// Raised with the new colour index after every colour arrow click, even when clamping left
        /// the index unchanged.
        /// </summary>
        public event Action<int> ColorChanged;
        /// <summary>
        /// Raised by the handlers of both name fields, so subscribers can't tell which field
        /// changed.
        /// </summary>
        public event Action HouseOrFactionNameChanged;

    /// <summary>
    /// Lays controls out top to bottom, each rect derived from the previous one. Moving one control
    /// shifts those placed after it, and the total must stay within Size.
    /// </summary>
    private void Awake()
    {
        FactionNameLabel = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));
        FactionNameLabel.InitializeTextRenderer(null, TextType.SubtitleBodyTextLabel, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.HouseSelector.FactionLabel")), TextLinkMode.Inactive, null, null, true);
        FactionNameLabel.margin = new Vector4(4f, 4f, 4f, 4f);
        Rect factionNameLabelRect = new Rect(0f, 0f, LabelSize.x, LabelSize.y);
        UIFactory.SetPositionInFixedParent(FactionNameLabel.ContainerObject, factionNameLabelRect);

        Rect factionGenderDropdownRect = new Rect(factionNameLabelRect.xMax + Spacing.x, factionNameLabelRect.yMin, DropdownSize.x, DropdownSize.y);
        // The gender dropdown exists only for Russian. Every other use of
        // FactionNameGenderDropdown either checks for null or, in NewGame, is also limited to
        // Russian.
        if (Main.Language == Language.Russian)
        {
            FactionNameGenderDropdown = UIFactory.CreateWithComponent<DropdownController>(gameObject);
            List<string> genderNames = new List<string>() { "M", "F", "N" };
            FactionNameGenderDropdown.SetValues(genderNames);
            // Starts at index 2, which the getter reads as Neuter.
            FactionNameGenderDropdown.Value = 2;
            FactionNameGenderDropdown.SetColors(ColorLibrary.TextNormal.ToColor(), new Color(1f, 0.5f, 0f), new Color(0.5f, 0.25f, 0f), new Color(0.75f, 0.375f, 0f), new Color(0.25f, 0.125f, 0f));
            UIFactory.SetPositionInFixedParent(FactionNameGenderDropdown.gameObject, factionGenderDropdownRect);
        }

        FactionNameInput = InputFieldController.Create(gameObject);
        FactionNameInput.RestyleMenu();
        FactionNameInput.ValueChanged += FactionNameInput_ValueChanged;

        // Non-English layouts use the narrow input after the dropdown slot. In Russian it starts
        // at 64 + 6 + 46 + 2 = 118 and, being 144 wide, ends at 262, the same right edge as the
        // English input (70 + 192).
        if (Main.Language == Language.English)
        {
            Rect factionNameInputRect = new Rect(factionNameLabelRect.xMax + Spacing.x, factionNameLabelRect.yMin, InputSize.x, InputSize.y);
            UIFactory.SetPositionInFixedParent(FactionNameInput.gameObject, factionNameInputRect);
        }
        else
        {
            Rect factionNameInputRect = new Rect(factionGenderDropdownRect.xMax + 2, factionGenderDropdownRect.yMin, InputSmallSize.x, InputSmallSize.y);
            UIFactory.SetPositionInFixedParent(FactionNameInput.gameObject, factionNameInputRect);
        }

        HouseColorLeftButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseColorLeftButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_back_button"), null, UnityEngine.UI.Image.Type.Simple);
        HouseColorLeftButton.Margin = 0f;
        // Sits 4 px below the faction row at y = 36, with x = 70 matching the input column.
        Rect houseColorLeftButtonRect = new Rect(LabelSize.x + Spacing.x, factionNameLabelRect.yMax + Spacing.y, EmblemButtonSize.x, EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseColorLeftButton.gameObject, houseColorLeftButtonRect);
        HouseColorLeftButton.HighlightColor = new Color(1f, 0.5f, 0f);
        HouseColorLeftButton.Clicked += delegate (object s, PointerEventData e)
        {
            ChangeHouseColor(false);
        };

        HouseEmblem = UIFactory.CreateWithComponent<DomainCardBaseController>(gameObject);
        HouseEmblem.InitializeDomainCardBaseController();

        // At 24 + 4 past the left arrow, the card spans x = 98 to 232 and y = 36 to 170.
        Rect houseEmblemRect = new Rect(houseColorLeftButtonRect.xMax + EmblemButtonSpacing.x, houseColorLeftButtonRect.yMin, EmblemSize.x, EmblemSize.y);
        UIFactory.SetPositionInFixedParent(HouseEmblem.gameObject, houseEmblemRect);

        HouseColorRightButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseColorRightButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_forward_button"), null, UnityEngine.UI.Image.Type.Simple);
        HouseColorRightButton.Margin = 0f;
        // Starts at 232 + 4 = 236, so its right edge falls at 260, inside the 262 panel width.
        Rect houseColorRightButtonRect = new Rect(houseEmblemRect.xMax + EmblemButtonSpacing.x, houseColorLeftButtonRect.yMin, EmblemButtonSize.x, EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseColorRightButton.gameObject, houseColorRightButtonRect);
        HouseColorRightButton.HighlightColor = new Color(1f, 0.5f, 0f);
        HouseColorRightButton.Clicked += delegate (object s, PointerEventData e)
        {
            ChangeHouseColor(true);
        };

        HouseEmblemLeftButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseEmblemLeftButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_back_button"), null, UnityEngine.UI.Image.Type.Simple);
        HouseEmblemLeftButton.Margin = 0f;
        // Stacked under the colour arrow at y = 36 + 65 + 4 = 105 and ending at 170, level with
        // the card's bottom.
        Rect houseEmblemLeftButtonRect = new Rect(houseColorLeftButtonRect.xMin, houseColorLeftButtonRect.yMax + EmblemButtonSpacing.y, EmblemButtonSize.x, EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseEmblemLeftButton.gameObject, houseEmblemLeftButtonRect);
        HouseEmblemLeftButton.HighlightColor = new Color(1f, 0.5f, 0f);
        HouseEmblemLeftButton.Clicked += delegate (object s, PointerEventData e)
        {
            ChangeEmblem(false);
        };

        HouseEmblemRightButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseEmblemRightButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_forward_button"), null, UnityEngine.UI.Image.Type.Simple);
        HouseEmblemRightButton.Margin = 0f;
        Rect houseEmblemRightButtonRect = new Rect(houseColorRightButtonRect.xMin, houseColorRightButtonRect.yMax + EmblemButtonSpacing.y, EmblemButtonSize.x, EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseEmblemRightButton.gameObject, houseEmblemRightButtonRect);
        HouseEmblemRightButton.HighlightColor = new Color(1f, 0.5f, 0f);
        HouseEmblemRightButton.Clicked += delegate (object s, PointerEventData e)
        {
            ChangeEmblem(true);
        };


        HouseEmblemLabel = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));
        HouseEmblemLabel.InitializeTextRenderer(null, TextType.SubtitleBodyTextLabel, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.HouseSelector.EmblemLabel")), TextLinkMode.Inactive, null, null, true);
        HouseEmblemLabel.margin = new Vector4(4f, 4f, 4f, 4f);
        // Spans the full emblem height so the label lines up with the card's rows.
        Rect emblemLabelRect = new Rect(0f, houseEmblemRect.yMin, LabelSize.x, houseEmblemRect.height);
        UIFactory.SetPositionInFixedParent(HouseEmblemLabel.ContainerObject, emblemLabelRect);

        HouseNameLabel = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));
        HouseNameLabel.InitializeTextRenderer(null, TextType.SubtitleBodyTextLabel, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.HouseSelector.HouseLabel")), TextLinkMode.Inactive, null, null, true);
        HouseNameLabel.margin = new Vector4(4f, 4f, 4f, 4f);
        // The house name row starts at 170 + 4 = 174, and the title below it at 174 + 32 + 4 =
        // 210.
        Rect houseNameLabelRect = new Rect(0f, houseEmblemRect.yMax + Spacing.y, LabelSize.x, LabelSize.y);
        UIFactory.SetPositionInFixedParent(HouseNameLabel.ContainerObject, houseNameLabelRect);

        HouseNameInput = InputFieldController.Create(gameObject);
        HouseNameInput.RestyleMenu();
        HouseNameInput.ValueChanged += HouseNameInput_ValueChanged;

        Rect houseNameInputRect = new Rect(houseNameLabelRect.xMax + Spacing.x, houseNameLabelRect.yMin, InputSize.x, InputSize.y);
        UIFactory.SetPositionInFixedParent(HouseNameInput.gameObject, houseNameInputRect);
        
        TitleText = TextRenderer.CreateWithinContainer(gameObject);
        TitleText.InitializeTextRenderer(null, TextType.TitleButton, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.HouseSelector.Title")));
        // Placed last, at the bottom of the layout (210 to 242) despite being a title.
        Rect titleTextRect = new Rect(0f, houseNameLabelRect.yMax + Spacing.y, Size.x, TitleSize.y);
        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, titleTextRect);
        
    }

    /// <summary>
    /// Resets the selector for a fresh game. Because it replaces Config, the card is re-bound
    /// through Set rather than refreshed.
    /// </summary>
    public void NewGame(GameObject tooltipCanvasObject)
    {
        if (Main.Language == Language.Russian)
        {
            TooltipController = gameObject.GetAddComponent<TooltipController>();
            TooltipController.InitializeTooltipController(tooltipCanvasObject);
            // Attached to the dropdown that Awake created under the same Russian condition.
            TooltipController.SetTooltipText(FactionNameGenderDropdown.gameObject, LazyText.Get(Parameters.GetString("Main.NewGame.FactionNameGenderDropdownTooltip")), false);
        }

        Config = new HouseConfig();
        // Random.Next(n) yields 0 to n - 1, so both indices start inside their lists, provided the
        // lists are not empty.
        Config.HouseColorID = Random.Next(PortraitSelector.HouseColorList.Count);
        Config.EmblemID = Random.Next(HouseFlag.EmblemIDList.Count);
        Config.Flag = new HouseFlag(PortraitSelector.HouseColorList[Config.HouseColorID], Config.EmblemID);

        HouseEmblem.Set(Config);

        // Cleared so the next last-name change fills both fields again.
        IsHouseNameCustom = false;
        IsFactionNameCustom = false;

        return;
    }

    /// <summary>
    /// Any edit marks the field as user-owned, so later last-name changes leave it alone.
    /// </summary>
    private void FactionNameInput_ValueChanged(InputFieldController obj)
    {
        IsFactionNameCustom = true;
        HouseOrFactionNameChanged?.Invoke();
        return;
    }

    private void HouseNameInput_ValueChanged(InputFieldController obj)
    {
        IsHouseNameCustom = true;
        HouseOrFactionNameChanged?.Invoke();
        return;
    }

    /// <summary>
    /// Only fields the user hasn't edited are overwritten. The faction name and its gender come
    /// from FactionNameSet, seeded from the shared Random and the last name.
    /// </summary>
    public void OnCharacterLastNameChanged(string lastName)
    {
        if (!IsHouseNameCustom)
        {
            HouseNameInput.Text = lastName;
            // Cleared again after the assignment, so the field stays tied to the last name even if
            // assigning Text ran the ValueChanged handler, which sets the flag.
            IsHouseNameCustom = false;
        }
        if (!IsFactionNameCustom)
        {
            string factionName;
            LanguageGender gender;
            FactionNameSet.GetNameAndGender(Random.Next(), lastName, out factionName, out gender);
            FactionNameInput.Text = factionName;
            // Ignored in non-Russian layouts, since the setter needs the dropdown.
            FactionNameGender = gender;
            // Cleared for the same reason as IsHouseNameCustom above, in case assigning Text
            // raised the field's change handler.
            IsFactionNameCustom = false;
        }
        return;
    }

    /// <summary>
    /// Steps the colour index by one and clamps it rather than wrapping. With 8 colours, pressing
    /// right at index 7 gives 8, which is clamped back to 7.
    /// </summary>
    private void ChangeHouseColor(bool incOrDec)
    {
        Config.HouseColorID += incOrDec ? 1 : -1;
        Config.HouseColorID = Math.Max(0, Math.Min(PortraitSelector.HouseColorList.Count - 1, Config.HouseColorID));
        Config.Flag = new HouseFlag(PortraitSelector.HouseColorList[Config.HouseColorID], Config.EmblemID);
        // Config is the same object handed to HouseEmblem.Set in NewGame, so the card is asked to
        // refresh rather than passed it again.
        HouseEmblem.UpdateContents();
        
        if(ColorChanged != null)
            ColorChanged(Config.HouseColorID);

        return;
    }
    /// <summary>
    /// Moves the emblem index by one and lets SetEmblem clamp it and rebuild the flag.
    /// </summary>
    private void ChangeEmblem(bool incOrDec)
    {
        Config.EmblemID += incOrDec ? 1 : -1;
        SetEmblem(Config.EmblemID);

        return;
    }

    /// <summary>
    /// Clamps id into 0 to EmblemIDList.Count - 1, so -1 becomes 0. It rebuilds Flag from the
    /// current colour and refreshes the card, but raises no event.
    /// </summary>
    private void SetEmblem(int id)
    {
        Config.EmblemID = Math.Max(0, Math.Min(HouseFlag.EmblemIDList.Count - 1, id));
        Config.Flag = new HouseFlag(PortraitSelector.HouseColorList[Config.HouseColorID], Config.EmblemID);
        HouseEmblem.UpdateContents();

        return;
    }
}

/// <summary>
/// Extension helpers that derive a mod's display state from its metadata and, for published mods,
/// its Steam Workshop item state.
/// </summary>
internal static class ModMetadataExtensions
{
    public static ModState GetState(this ModMetadata mod)
    {
        // A mod that fails either check is Invalid, whatever its Steam state.
        if (mod.IsValid && mod.CheckNotExternallyDeleted())
        {
            // With Steam disabled or the mod unpublished, only local files matter, so the result
            // is Local.
            if (FeatureToggles.UseSteam && mod.IsPublished)
            {
                ulong id;
                // An ID that does not parse as an unsigned 64-bit number gives Invalid without
                // querying Steam.
                if (ulong.TryParse(mod.SteamPublishedFileID, out id))
                {
                    var fileId = new Steamworks.PublishedFileId_t(id);
                    // GetItemState returns the item state as bit flags, so each check below masks
                    // one bit.
                    Steamworks.EItemState itemState = (Steamworks.EItemState)Steamworks.SteamUGC.GetItemState(fileId);
                    if ((itemState & Steamworks.EItemState.k_EItemStateSubscribed) != Steamworks.EItemState.k_EItemStateSubscribed)
                    {
                        return ModState.Unsubscribed;
                    }
                    else if ((itemState & Steamworks.EItemState.k_EItemStateInstalled) == Steamworks.EItemState.k_EItemStateInstalled &&
                             (itemState & Steamworks.EItemState.k_EItemStateNeedsUpdate) != Steamworks.EItemState.k_EItemStateNeedsUpdate)
                    {
                        // Reached only when the item is subscribed, installed and has no pending
                        // update.
                        return ModState.SubscribedUpdated;
                    }
                    else
                    {
                        // Subscribed, but not installed or needing an update. For example,
                        // Subscribed and Installed together with NeedsUpdate lands here.
                        return ModState.SubscribedPending;
                    }
                }
                else
                {
                    return ModState.Invalid;
                }
            }
            else
            {
                return ModState.Local;
            }
        }

        return ModState.Invalid;
    }
}
