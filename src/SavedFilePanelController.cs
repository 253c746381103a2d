/*
 * Shows one saved game as a pooled row: portrait, date and time label, faction flag, mod status
 * icon and a delete icon. Awake builds the child objects once per pooled instance.
 * InitializeSavedFilePanelController fills them from a SavedGameSummary each time the panel is
 * reused. Clicks on the row and on the trash can are raised as FileClicked and FileDeleteRequesed,
 * with the panel's GameObject as sender. OnPoolRelease clears both events so a reused panel does
 * not call handlers left over from its last owner.
 */
using System.Globalization;
using System.Threading;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Telmetra.StarDynasties.Engine.GameLoader;
using UI = Telmetra.StarDynasties.Engine.UI;

internal class SavedFilePanelController : PooledBehaviour
{
    public SavedGameSummary SavedGameSummary { get; private set; }

    private void Awake()
    {
        name = "Saved File Panel";
        // Layout groups and the stretch helpers below need a RectTransform; one is added only if
        // the object lacks it.
        if (gameObject.GetComponent<RectTransform>() == null) { gameObject.AddComponent<RectTransform>(); }
        TooltipController = gameObject.AddComponent<TooltipController>();

        var panelContainer = UIFactory.CreateEmpty("Saved Game Container", gameObject);
        gameObject.AddLayoutGroup<HorizontalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0f);
        panelContainer.AddContentSizeFitter(ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        panelContainer.AddLayoutGroup<HorizontalLayoutGroup>(new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 0f);

        // The portrait comes from the global pool rather than being created fresh.
        Portrait = MainManager.GlobalObjectPool.Get<PortraitController>(panelContainer);
        Portrait.LayoutElement.SetConcise(preferredWidth: 64, preferredHeight: 64);
        Text = TextRenderer.CreateWithinContainer(panelContainer, backgroundColor: new Color(0f, 0f, 0f, 0.5f));
        Text.ContainerLayoutElement.SetConcise(preferredWidth: 152, preferredHeight: 64);
        Text.margin = new Vector4(4, 4, 4, 4);
        Text.InitializeTextRenderer(textType: UI.TextType.Message, alignment: TMPro.TextAlignmentOptions.Left);
        // Truncate cuts text that overflows the 152 by 64 box instead of letting it spill out of
        // the row.
        Text.overflowMode = TMPro.TextOverflowModes.Truncate;

        var flagContainer = UIFactory.CreateEmpty("Faction Flag", panelContainer);
        UIFactory.AddLayoutElement(flagContainer, preferredWidth: 64, preferredHeight: 64);
        FactionFlagBackground = flagContainer.AddComponent<Image>();
        var emblemContainer = UIFactory.CreateEmpty("Emblem", flagContainer);
        emblemContainer.SetCustomStretch(0, 0, 1, 1);
        FactionFlag = emblemContainer.AddComponent<Image>();

        // The cover is stretched over the container and starts fully transparent, so it hides
        // nothing until its color is changed.
        var coverObject = UIFactory.CreateEmpty("Image Cover", panelContainer);
        UIFactory.AddLayoutElement(coverObject, true, 0, 0, 0, 0, 0, 0);
        coverObject.SetCustomStretch(0, 0, 1, 1);
        ImageCover = coverObject.AddComponent<Image>();
        ImageCover.color = new Color(0, 0, 0, 0);

        // The click handler is on the whole row container, so a click anywhere on the row raises
        // FileClicked.
        var pcoach = panelContainer.AddComponent<PointerClickHandler>();
        pcoach.PointerClicked += FileDetails_Clicked;

        // Delete container
        var deleteContainer = UIFactory.CreateEmpty("DeleteContainer", panelContainer);
        UIFactory.AddLayoutElement(deleteContainer, 32, 32);
        deleteContainer.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.LowerCenter, false, false, true, true, 0f);

        // Mod Icon
        var modIcon = UIFactory.CreateEmpty("Mod Icon", deleteContainer);
        UIFactory.AddLayoutElement(modIcon, 32, 32);
        ModIconImage = modIcon.AddComponent<Image>();
        ModIconImage.sprite = MainManager.ResourceManager.GetImage(@"assignment_maintain");

        // Delete
        var deleteIcon = UIFactory.CreateEmpty("Delete Icon", deleteContainer);
        UIFactory.AddLayoutElement(deleteIcon, 32, 32);
        DeleteIconImage = deleteIcon.AddComponent<Image>();
        DeleteIconImage.sprite = MainManager.ResourceManager.GetImage(@"trashcan");
        var dcoach = deleteIcon.AddComponent<PointerClickHandler>();
        dcoach.PointerClicked += TrashCan_Clicked;
    }

    /// <summary>
    /// May be called again on a reused panel; every visual it touches is reassigned here, apart
    /// from the cover image, which keeps whatever color it already has.
    /// </summary>
    public void InitializeSavedFilePanelController(SavedGameSummary savedGameSummary, MainMenuController mainMenuController, bool isShowingDynasty = false, bool showDeleteIcon = true)
    {
        SavedGameSummary = savedGameSummary;
        Portrait.InitializePortraitController();
        Portrait.SetPortrait(savedGameSummary.CharacterPortrait);

        // Formatting based on system
        string dateText;
        string timeText;
        // Only the exact invariant culture gets fixed patterns: full day name, two-digit day and
        // short month name, then a 12-hour clock with an AM/PM marker. Any other culture uses its
        // own short date and short time formats.
        if (Thread.CurrentThread.CurrentCulture == CultureInfo.InvariantCulture)
        {
            dateText = savedGameSummary.SaveTime.ToString("dddd, dd MMM");
            timeText = savedGameSummary.SaveTime.ToString("hh:mm tt");
        }
        else 
        {
            dateText = savedGameSummary.SaveTime.ToShortDateString();
            timeText = savedGameSummary.SaveTime.ToShortTimeString();
        }
        string labelText = string.Format(Parameters.GetString(isShowingDynasty ? "Menu.LoadGameSubMenu.SavedDynastyLabel" : "Menu.LoadGameSubMenu.SavedFileLabel"), dateText, timeText);
        Text.SetText(LazyText.Get(labelText));

        // The same primary color is darkened for the flag background and brightened for the emblem
        // tint, so the emblem stands out against it.
        FactionFlagBackground.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Darken(0.5f);
        FactionFlag.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Brighten(0.5f);
        FactionFlag.sprite = MainManager.ResourceManager.GetImage(savedGameSummary.FactionFlag.EmblemID);

        if (savedGameSummary.ModSetup.IsValid)
        {
            ModIconImage.color = ColorLibrary.Positive.ToColor();
        }
        else
        {
            ModIconImage.color = ColorLibrary.Negative.ToColor();
        }

        bool showModToolTip = false;
        LazyText modText = LazyText.Get(Parameters.GetString("Menu.LoadGameSubMenu.Save.ModsUsed.TooltipTitle") + System.Environment.NewLine + System.Environment.NewLine);
        // The pooled list is returned to its pool when the using block ends; 100 is only its
        // initial capacity.
        using (PooledList<string> modNames = PooledList<string>.Get(100))
        {
            savedGameSummary.ModSetup.AppendModNames(modNames);
            for (int i = 0; i < modNames.Count; i++)
            {
                if (i != 0)
                {
                    modText.Append(System.Environment.NewLine);
                }
                modText.Append(@"<h>" + modNames[i] + @"</h>");
            }

            // The tooltip is used only when there are at least two mod names; with zero or one
            // name it is not shown.
            showModToolTip = modNames.Count > 1;
        }

        // The invalid-setup note is added even when no tooltip will show it, such as when there is
        // only one mod name.
        if (!SavedGameSummary.ModSetup.IsValid)
        {
            modText.Append(System.Environment.NewLine + System.Environment.NewLine + Parameters.GetString("Menu.LoadGameSubMenu.Save.ModsUsed.CannotLoad"));
        }

        if (showDeleteIcon)
        {
            DeleteIconImage.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            // The delete icon is hidden only by zero alpha; its object and click handler stay in
            // place.
            DeleteIconImage.color = new Color(1f, 1f, 1f, 0f);
        }
        

        if (showModToolTip)
        {
            TooltipController.InitializeTooltipController(mainMenuController.TooltipCanvasObject);
            TooltipController.SetTooltipText(ModIconImage.gameObject, modText);
        }
        else
        {
            // With no tooltip, the icon is made fully transparent, overriding the positive or
            // negative color set above.
            ModIconImage.color = new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Event subscribers are dropped on release; SavedGameSummary and the visuals stay as they were
    /// until the next Initialize.
    /// </summary>
    public override void OnPoolRelease()
    {
        FileClicked = null;
        FileDeleteRequesed = null;
    }

    private void FileDetails_Clicked(object sender, PointerEventData eventData)
    {
        // With no subscribers, clicking the row does nothing.
        if (FileClicked != null) { FileClicked(gameObject, eventData); }
    }

    private void TrashCan_Clicked(object sender, PointerEventData eventData)
    {
        if (FileDeleteRequesed != null) { FileDeleteRequesed(gameObject, eventData); }
    }

    private PortraitController Portrait;
    private TextRenderer Text;
    private Image FactionFlagBackground;
    private Image FactionFlag;
    private Image DeleteIconImage;
    private Image ModIconImage;
    private Image ImageCover;
    private TooltipController TooltipController;
    /// <summary>
    /// Public delegate fields rather than events, so any code holding the panel can assign or clear
    /// them; OnPoolRelease relies on this.
    /// </summary>
    public PointerEventHandler FileClicked;
    public PointerEventHandler FileDeleteRequesed;
}
