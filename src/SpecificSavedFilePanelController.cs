/*
 * Shows one saved-game summary as a pooled row: a portrait, a text label, a faction flag, a cover
 * image, a mod indicator and a delete icon. Awake builds the child hierarchy once per instance.
 * InitializeSpecificSavedFilePanelController must then fill that hierarchy from a SavedGameSummary
 * and bind tooltips to the main menu's tooltip canvas. A click on the row raises FileClicked only
 * while the save's mod setup is valid, and a click on the trash icon raises FileDeleteRequesed.
 * OnPoolRelease clears the summary and both handlers, so a reused instance starts with no
 * subscribers.
 */
using System.Globalization;
using System.Threading;
using Telmetra.Framework.Engine.Extension;
using Telmetra.StarDynasties.Engine;
using static Telmetra.StarDynasties.Engine.GameLoader;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Version = Telmetra.StarDynasties.Engine.Version;

internal class SpecificSavedFilePanelController : PooledBehaviour
{
    public SavedGameSummary SavedGameSummary { get; private set; }

    private PortraitController Portrait;
    private TextRenderer Text;
    private Image FactionFlagBackground;
    private Image FactionFlag;
    private Image ImageCover;
    private Image DeleteIconImage;
    private Image ModIconImage;
    private TooltipController TooltipController;

    /// <summary>
    /// Raised with this panel's GameObject as the sender.
    /// </summary>
    public PointerEventHandler FileClicked;
    public PointerEventHandler FileDeleteRequesed;

    public SpecificSavedFilePanelController()
    {
    }

    private void Awake()
    {
        name = "Specific Saved File Panel";

        // The layout components added below work on a RectTransform, so one is added only if the
        // object was created without it.
        if (base.gameObject.GetComponent<RectTransform>() == null)
        {
            base.gameObject.AddComponent<RectTransform>();
        }

        TooltipController = base.gameObject.AddComponent<TooltipController>();

        GameObject container = UIFactory.CreateEmpty("Saved Game Container", base.gameObject);
        base.gameObject.AddLayoutGroup<HorizontalLayoutGroup>();
        // The container sizes itself to its children's preferred sizes, and the root's horizontal
        // layout group then positions it.
        container.AddContentSizeFitter(ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);

        container.AddLayoutGroup<HorizontalLayoutGroup>(new RectOffset(2,2,2,2));

        Portrait = MainManager.GlobalObjectPool.Get<PortraitController>(container);
        Portrait.LayoutElement.SetConcise(preferredWidth: 64,
                                          preferredHeight: 64);

        Text = TextRenderer.CreateWithinContainer(container, new Color(0, 0, 0, 0.5f));
        Text.ContainerLayoutElement.SetConcise(preferredWidth: 152,
                                               preferredHeight: 64);

        Text.margin = new Vector4(4f, 4f, 4f, 4f);
        Text.InitializeTextRenderer(null, TextType.SmallList, TMPro.TextAlignmentOptions.Left);
        // A label longer than the 152-wide box is cut off rather than wrapped or spilled.
        Text.overflowMode = TMPro.TextOverflowModes.Truncate; 

        GameObject factionFlagContainer = UIFactory.CreateEmpty("Faction Flag", container);
        factionFlagContainer.AddLayoutElement(elementPreferredWidth: 64, elementPreferredHeight: 64);

        FactionFlagBackground = factionFlagContainer.AddComponent<Image>();

        GameObject emblem = UIFactory.CreateEmpty("Emblem", factionFlagContainer);
        // The emblem is stretched over the flag container, so the emblem image covers the
        // background image drawn on its parent.
        emblem.SetCustomStretch();
        FactionFlag = emblem.AddComponent<Image>();

        GameObject imageCoverContainer = UIFactory.CreateEmpty("Image Cover", container);
        // This element takes whatever width is left in the row. It stays fully transparent until
        // Initialize dims it for saves that cannot be loaded.
        imageCoverContainer.AddLayoutElement(elementFlexibleWidth: true);
        imageCoverContainer.SetCustomStretch();
        ImageCover = imageCoverContainer.AddComponent<Image>();
        ImageCover.color = new Color(0f, 0f, 0f, 0f);

        // The click handler sits on the whole container, so any part of the row can report a
        // click.
        container.AddComponent<PointerClickHandler>().PointerClicked += FileDetails_Clicked;

        GameObject deleteObject = UIFactory.CreateEmpty("DeleteContainer", container);
        deleteObject.AddLayoutElement(elementMinimumWidth: 32, elementMinimumHeight: 32);
        // This stacks the mod icon above the trash icon in one 32-wide column, aligned to the
        // lower center.
        deleteObject.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.LowerCenter, false, false);

        GameObject modIcon = UIFactory.CreateEmpty("Mod Icon", deleteObject);
        modIcon.AddLayoutElement(elementMinimumWidth: 32, elementMinimumHeight: 32);
        ModIconImage =  modIcon.AddComponent<Image>();
        ModIconImage.sprite = MainManager.ResourceManager.GetImage("assignment_maintain");

        GameObject deleteIcon = UIFactory.CreateEmpty("Delete Icon", deleteObject);
        deleteIcon.AddLayoutElement(elementMinimumWidth: 32, elementMinimumHeight: 32);
        DeleteIconImage = deleteIcon.AddComponent<Image>();
        DeleteIconImage.sprite = MainManager.ResourceManager.GetImage("trashcan");

        deleteIcon.AddComponent<PointerClickHandler>().PointerClicked += TrashCan_Clicked;
    }

    public void InitializeSpecificSavedFilePanelController(SavedGameSummary savedGameSummary, MainMenuController mainMenuController, bool showDeleteIcon = false)
    {
        // The summary is kept so the click handler can check its mod setup later.
        SavedGameSummary = savedGameSummary;

        Portrait.InitializePortraitController();
        Portrait.SetPortrait(savedGameSummary.CharacterPortrait);
        // The same primary colour is darkened for the background and brightened for the emblem,
        // which keeps the emblem in contrast with what lies behind it.
        FactionFlagBackground.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Darken(0.5f);
        FactionFlag.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Brighten(0.5f);
        FactionFlag.sprite = MainManager.ResourceManager.GetImage(savedGameSummary.FactionFlag.EmblemID);

        string dateredSaveTime;
        string timeString;

        // Under the invariant culture, explicit patterns are used: full weekday name, two-digit
        // day and short month, with a 12-hour clock and AM/PM. Other cultures use their own short
        // date and time forms.
        if (Thread.CurrentThread.CurrentCulture == CultureInfo.InvariantCulture)
        {
            dateredSaveTime = savedGameSummary.SaveTime.ToString("dddd, dd MMM");
            timeString = savedGameSummary.SaveTime.ToString("hh:mm tt");
        }
        else
        {
            dateredSaveTime = savedGameSummary.SaveTime.ToShortDateString();
            timeString = savedGameSummary.SaveTime.ToShortTimeString();
        }

        // Months below 6 take the early-half label, and all later months take the late-half label.
        string early = savedGameSummary.WorldTime.Month < 6 ? Parameters.GetString("Time.HalfOfYear.Early") : Parameters.GetString("Time.HalfOfYear.Late");
        // This counts half-years from year 2500, starting at 1. For example, year 2500 month 3
        // gives 0*2 + 0 + 1 = 1, and year 2501 month 7 gives 1*2 + 1 + 1 = 4.
        int halfOfYear = (savedGameSummary.WorldTime.Year - 2500) * 2 + (savedGameSummary.WorldTime.Month >= 6 ? 1 : 0) + 1;

        // Format arguments in order: save date, save time, half-year count, early/late label,
        // world year. Autosaves use their own label key.
        string text = string.Format(Parameters.GetString(MainManager.ResourceManager.SaveFileManager.IsAutosave(savedGameSummary) ? "Menu.LoadGameSubMenu.SpecificSaveLabel.Autosave" : "Menu.LoadGameSubMenu.SpecificSaveLabel"),
                                    dateredSaveTime,
                                    timeString,
                                    halfOfYear,
                                    early,
                                    savedGameSummary.WorldTime.Year);

        LazyText ltext = LazyText.Get(text);

        // When the save's mod setup is invalid, the row is dimmed with a half-alpha cover and the
        // mod icon takes the negative colour; FileDetails_Clicked also ignores clicks on such a
        // row.
        if (savedGameSummary.ModSetup.IsValid)
        {
            ImageCover.color = new Color(0f, 0f, 0f, 0f);
            ModIconImage.color = ColorLibrary.Positive.ToColor();
        }
        else
        {
            ImageCover.color = new Color(0f, 0f, 0f, 0.5f);
            ModIconImage.color = ColorLibrary.Negative.ToColor();
        }
        Text.SetText(ltext);

        bool multipleMods = false;
        LazyText modsText = LazyText.Get(Parameters.GetString("Menu.LoadGameSubMenu.Save.ModsUsed.TooltipTitle") + global::System.Environment.NewLine + global::System.Environment.NewLine);
        string modsStringRaw = string.Empty;
        // The pooled list is returned when the using block ends, so only the strings built from it
        // outlive the block.
        using (var modNames = PooledList<string>.Get(100))
        {
            savedGameSummary.ModSetup.AppendModNames(modNames);

            for (int i = 0; i < modNames.Count; i++)
            {
                // A newline goes only between entries, so the lists have no leading or trailing
                // line break.
                if (i != 0)
                {
                    modsText.Append(global::System.Environment.NewLine);
                    modsStringRaw += global::System.Environment.NewLine;
                }

                // Two forms are built at once: indented names for the main tooltip, and
                // highlighted names for the mod icon's own tooltip.
                modsStringRaw += "<indent=23em>" + modNames[i] + "</indent>";

                modsText.Append("<h>" + modNames[i] + "</h>");
            }

            // With zero or one mod, the mod icon is made fully transparent further down, which
            // overrides the validity colour set above.
            multipleMods = modNames.Count > 1;
        }

        if (!SavedGameSummary.ModSetup.IsValid)
        {
            modsText.Append(global::System.Environment.NewLine + global::System.Environment.NewLine + Parameters.GetString("Menu.LoadGameSubMenu.SpecificSave.ModsTooltip.Unavailable"));
        }

        // A null Difficulty gets a fallback text instead of a configured difficulty name.
        string difficultyString = SavedGameSummary.Difficulty != null ? GameConfig.GetName(SavedGameSummary.Difficulty.Value) : Parameters.GetString("Menu.LoadGameSubMenu.SpecificSave.Tooltip.DifficultyUnavailableForOlderGames");
        LazyText tooltipText = LazyText.Get();
        tooltipText.Append(string.Format(Parameters.GetString("Menu.LoadGameSubMenu.SpecificSave.Tooltip"),
                                                       savedGameSummary.CharacterName,
                                                       savedGameSummary.FactionName.UpperFirst(),
                                                       savedGameSummary.CapitalSystemName,
                                                       difficultyString,
                                                       modsStringRaw,
                                                       savedGameSummary.Version));
        Version originalVersion = Version.Get(savedGameSummary.Version);
        // The warning is added only when the product or major version differs from the running
        // one. A difference in any other part of the version adds nothing.
        if (originalVersion.ProductVersion != Telmetra.StarDynasties.Engine.Main.Version.ProductVersion || originalVersion.MajorVersion != Telmetra.StarDynasties.Engine.Main.Version.MajorVersion)
        {
            tooltipText.Append(global::System.Environment.NewLine + "<nv>", Parameters.GetString("Menu.LoadGameSubMenu.SpecificSave.Tooltip.OldVersionWarning"), "</nv>");
        }

        // The main tooltip is attached to the cover image, which spans the flexible middle of the
        // row.
        TooltipController.InitializeTooltipController(mainMenuController.TooltipCanvasObject);
        TooltipController.SetTooltipText(ImageCover.gameObject, tooltipText);

        // The trash icon is hidden through alpha instead of deactivation, so it keeps its 32-pixel
        // slot in the layout.
        if (showDeleteIcon)
        {
            DeleteIconImage.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            DeleteIconImage.color = new Color(1f, 1f, 1f, 0f);
        }

        if (multipleMods)
        {
            TooltipController.SetTooltipText(ModIconImage.gameObject, modsText);
        }
        else
        {
            ModIconImage.color = new Color(0f, 0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Clearing both events matters because a pooled instance is reused. Without it, old
    /// subscribers would receive clicks from a different save.
    /// </summary>
    public override void OnPoolRelease()
    {
        SavedGameSummary = null;
        FileClicked = null;
        FileDeleteRequesed = null;
    }

    private void FileDetails_Clicked(object sender, PointerEventData eventData)
    {
        // SavedGameSummary must already be set by Initialize. Clicks on rows whose mods are
        // unavailable do nothing.
        if (!SavedGameSummary.ModSetup.IsValid)
        {
            return;
        }

        if (FileClicked != null)
        {
            FileClicked(gameObject, eventData);
        }
    }

    private void TrashCan_Clicked(object sender, PointerEventData eventData)
    {
        // Unlike a file click, a delete request is raised whatever the save's mod state is.
        if (FileDeleteRequesed != null)
        {
            FileDeleteRequesed(gameObject, eventData);
        }
    }
}
