/*
 * Shows installed mods in a fixed-size panel where each row's toggle adds or removes the mod's
 * StagingID in the "ActiveMods" player-prefs list. ModItemList adapts its ModList to the list
 * view, handing out pooled ModItem rows and binding each to one ModMetadata; row toggles and
 * delete clicks travel back through ModItemList to the submenu, which raises ModConfigChanged.
 * InitializeModsSubMenuController must run before Open, Close or IsVisible, because it creates
 * ModMenu and the other fields, and it leaves the panel closed. Open, the reload button and
 * workshop ModUpdated all go through RefreshModList, which refills the rows from ModLibrary, drops
 * active entries for mods that are gone, and reloads the view.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Steamworks;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Controls the mods submenu.
/// </summary>
internal class ModsSubMenuController : SubMenuController
{
    /// <summary>
    /// Controls a mod item.
    /// </summary>
    private class ModItem : PooledBehaviour
    {
        /// <summary>
        /// Row width is 20 less than the panel width, so 340 gives 320 by 40.
        /// </summary>
        public static readonly Vector2 Size =
            new(ModsSubMenuController.Size.x - 20, 40);

        private static readonly Vector2 Icon =
            new(24, 24);

        /// <summary>
        /// The toggle leaves room for three 24-pixel icons and three 4-pixel gaps: 320 - 72 - 12 =
        /// 236 wide.
        /// </summary>
        private static readonly Vector2 ToggleSize =
            new(Size.x - (Icon.x * 3) - 12, 40);

        private const float Spacing = 4;

        private TooltipController TooltipController;
        private Image Back;
        private ToggleController Toggle;
        private ModItemList ModItemList;
        private ModMetadata Mod;
        private Image VersionWarningIcon;
        private Image StatusIcon;
        private IconStyledButtonController WorkshopButton;
        private IconStyledButtonController DeleteButton;
        /// <summary>
        /// Both slot rects are kept so InitializeModItem can move the status icon between the
        /// status slot and the workshop slot.
        /// </summary>
        private Rect StatusRect;
        private Rect WorkshopRect;

        public ModItem()
        {
        }

        /// <summary>
        /// Builds the row's children once per pooled object; InitializeModItem rebinds them to a
        /// mod each time the row is reused. Left to right, the toggle takes 0 to 236, status 240 to
        /// 264, workshop 268 to 292 and delete 296 to 320, which ends exactly at the row width.
        /// </summary>
        private void Awake()
        {
            name = "Mod Item";

            // A RectTransform is needed for the UIFactory positioning below, and one is added only
            // if the object lacks it.
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            TooltipController = gameObject.AddComponent<TooltipController>();

            Back =
                UIFactory.CreateWithComponent<Image>(gameObject);

            UIFactory.SetCustomStretch(Back.gameObject, 0, 0, 1, 1);

            Toggle =
                ToggleController.Create(gameObject);

            Toggle.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
            Toggle.RestyleMenu();

            Rect toggleRect =
                new(0, 0, ToggleSize.x, ToggleSize.y);

            UIFactory.SetPositionInFixedParent(Toggle.gameObject, toggleRect);
            Toggle.ValueChanged += Toggle_ValueChanged;

            VersionWarningIcon =
                UIFactory.CreateWithComponent<Image>(gameObject);

            VersionWarningIcon.sprite = MainManager.ResourceManager.GetImage("mod_outdated");
            VersionWarningIcon.color = Color.yellow;

            // The version warning sits as a 16-pixel badge over the toggle's left edge, at 2,4.
            UIFactory.SetPositionInFixedParent(VersionWarningIcon.gameObject, new Rect(2, 4, 16, 16));

            StatusIcon =
                UIFactory.CreateWithComponent<Image>(gameObject);

            // Starts 4 past the toggle's right edge (236 + 4 = 240), with y = 40 - 24 = 16.
            StatusRect =
                new(toggleRect.xMax + Spacing,
                    Size.y - Icon.y,
                    Icon.x,
                    Icon.y);

            UIFactory.SetPositionInFixedParent(StatusIcon.gameObject, StatusRect);

            WorkshopButton =
                UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);

            WorkshopButton.HighlightColor =
                new Color(1f, 0.5f, 0f, 1);

            WorkshopButton.Icon.sprite =
                MainManager.ResourceManager.GetImage("steamIcon");

            WorkshopRect =
                new(StatusRect.xMax + Spacing,
                    StatusRect.yMin,
                    Icon.x,
                    Icon.y);

            UIFactory.SetPositionInFixedParent(WorkshopButton.gameObject, WorkshopRect);
            WorkshopButton.Clicked += WorkshopButton_Clicked;

            DeleteButton =
                UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);

            DeleteButton.HighlightColor =
                new Color(1f, 0.5f, 0f, 1);

            DeleteButton.Icon.sprite =
                MainManager.ResourceManager.GetImage("trashcan");

            Rect deleteRect =
                new(WorkshopRect.xMax + Spacing,
                    WorkshopRect.yMin,
                    Icon.x,
                    Icon.y);

            UIFactory.SetPositionInFixedParent(DeleteButton.gameObject, deleteRect);
            DeleteButton.Clicked += DeleteButton_Clicked;

            UIFactory.SetSize(gameObject, Size);
        }

        /// <summary>
        /// Called from UpdateCell whenever the list view binds a row, so a reused row may still
        /// show what an earlier mod set unless a value is set again here.
        /// </summary>
        public void InitializeModItem(GameObject tooltipCanvasObject, ModItemList modItemList, bool showBack, ModMetadata mod)
        {
            TooltipController.InitializeTooltipController(tooltipCanvasObject);

            ModItemList = modItemList;
            Mod = mod;

            Back.color =
                showBack ? new Color(0, 0, 0, 0.1f) : new Color(0, 0, 0, 0);

            Toggle.SetText(LazyText.Get(mod.Name));

            // The toggle starts checked when the mod's StagingID is already in ActiveMods.
            Toggle.SetCheckedSilent(PlayerPrefsStringList.Contains("ActiveMods", Mod.StagingID));

            ModState modState =
                Mod.GetState();

            // A local mod has no workshop page, so with Steam on the workshop button is hidden and
            // the status icon moves into its slot; the mod can be deleted.
            if (modState == ModState.Local)
            {
                if (FeatureToggles.UseSteam)
                {
                    StatusIcon.sprite = MainManager.ResourceManager.GetImage("mod_local");
                    TooltipController.SetTooltipText(StatusIcon.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.State.Local"));

                    UIFactory.SetPositionInFixedParent(StatusIcon.gameObject, WorkshopRect);
                    WorkshopButton.gameObject.SetActive(false);
                    DeleteButton.IsButtonEnabled = true;
                    TooltipController.SetTooltipText(DeleteButton.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.DeleteButtonTooltip"));
                }
                else
                {
                    // Without Steam a local mod shows no status icon, workshop button or delete
                    // button.
                    StatusIcon.gameObject.SetActive(false);
                    WorkshopButton.gameObject.SetActive(false);
                    DeleteButton.gameObject.SetActive(false);
                }
            }
            else if (modState == ModState.Unsubscribed)
            {
                // An unsubscribed mod keeps its workshop link and status icon in their own slots
                // and can be deleted.
                StatusIcon.sprite = MainManager.ResourceManager.GetImage("mod_unsubscribed");
                TooltipController.SetTooltipText(StatusIcon.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.State.Unsubscribed"));

                UIFactory.SetPositionInFixedParent(StatusIcon.gameObject, StatusRect);
                WorkshopButton.gameObject.SetActive(true);
                DeleteButton.IsButtonEnabled = true;
                TooltipController.SetTooltipText(DeleteButton.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.DeleteButtonTooltip"));
            }
            else if (modState == ModState.SubscribedUpdated)
            {
                // Subscribed mods cannot be deleted here; the delete button is disabled and its
                // tooltip says why.
                StatusIcon.sprite = MainManager.ResourceManager.GetImage("mod_subscribed_updated");
                TooltipController.SetTooltipText(StatusIcon.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.State.Subscribed"));

                UIFactory.SetPositionInFixedParent(StatusIcon.gameObject, StatusRect);
                WorkshopButton.gameObject.SetActive(true);
                DeleteButton.IsButtonEnabled = false;
                TooltipController.SetTooltipText(DeleteButton.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.CantDeleteTooltip"));
            }
            else if (modState == ModState.SubscribedPending)
            {
                StatusIcon.sprite = MainManager.ResourceManager.GetImage("mod_subscribed_pending");
                TooltipController.SetTooltipText(StatusIcon.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.State.Pending"));

                UIFactory.SetPositionInFixedParent(StatusIcon.gameObject, StatusRect);
                WorkshopButton.gameObject.SetActive(true);
                DeleteButton.IsButtonEnabled = false;
                TooltipController.SetTooltipText(DeleteButton.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.CantDeleteTooltip"));
            }

            // The warning tooltip fills the format string with the version the mod was saved on,
            // then the running game version.
            if (!Mod.IsMatchingVersion)
            {
                VersionWarningIcon.gameObject.SetActive(true);

                TooltipController.SetTooltipText(VersionWarningIcon.gameObject,
                    LazyText.Get(string.Format(Parameters.GetString("Main.NewGame.ChooseMods.Mod.VersionMismatchWarning"), Mod.SavedOnGameVersion.ToString(), Main.Version.ToString())));
            }
            else
            {
                VersionWarningIcon.gameObject.SetActive(false);
            }

            TooltipController.SetTooltipText(WorkshopButton.gameObject, Parameters.GetString("Main.NewGame.ChooseMods.Mod.SteamWorkshopButtonTooltip"));
        }

        /// <summary>
        /// Keeps ActiveMods free of duplicates by checking Contains before Add, removes the ID when
        /// unchecked, then reports the change through the list to the submenu.
        /// </summary>
        private void Toggle_ValueChanged(object sender, bool isOn)
        {
            if (isOn)
            {
                if (!PlayerPrefsStringList.Contains("ActiveMods", Mod.StagingID))
                {
                    PlayerPrefsStringList.Add("ActiveMods", Mod.StagingID);
                }
            }
            else
            {
                PlayerPrefsStringList.Remove("ActiveMods", Mod.StagingID);
            }

            ModItemList.OnModItemValueChanged();
        }

        private void WorkshopButton_Clicked(object sender, PointerEventData eventData)
        {
            // Opens the Steam overlay on this mod's community file page, built from its
            // SteamPublishedFileID.
            SteamFriends.ActivateGameOverlayToWebPage(
                "steam://url/CommunityFilePage/" + Mod.SteamPublishedFileID,
                EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
        }

        private void DeleteButton_Clicked(object sender, PointerEventData eventData)
        {
            // The row only reports the request; the submenu asks for confirmation and does the
            // deletion.
            ModItemList.OnModDeleteRequest(Mod);
        }
    }

    /// <summary>
    /// Controls the list of mods.
    /// </summary>
    private class ModItemList : IListViewController
    {
        /// <summary>
        /// Both references are set by the submenu when it creates this list, before the list view
        /// asks for cells.
        /// </summary>
        public GameObject TooltipCanvasObject;
        public ModsSubMenuController ModsSubMenu;
        /// <summary>
        /// Filled by RefreshModList; row index i shows ModList[i].
        /// </summary>
        public readonly List<ModMetadata> ModList = new();

        ExtendedBehaviour IListViewController.CreateCell(string cellType)
        {
            // The cell type is ignored, because every row is a ModItem taken from the global pool.
            return MainManager.GlobalObjectPool.Get<ModItem>();
        }

        void IListViewController.DestroyCell(ExtendedBehaviour cell)
        {
            // Rows go back to the global pool rather than being destroyed, so their children and
            // handlers from Awake survive for the next mod.
            MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
        }

        Vector2 IListViewController.GetCellSize()
        {
            // Adds 2 to the 40-pixel row height, leaving a 2-pixel gap between rows (42 per cell).
            return new Vector2(ModItem.Size.x, ModItem.Size.y + 2);
        }

        string IListViewController.GetCellType(int index)
        {
            return "default";
        }

        int IListViewController.GetNumItems()
        {
            return ModList.Count;
        }

        void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
        {
            ModItem modItem =
                cell as ModItem;

            // Even indices get the faint back colour, giving alternating stripes: row 0 shaded,
            // row 1 clear, row 2 shaded.
            modItem.InitializeModItem(TooltipCanvasObject, this, index % 2 == 0, ModList[index]);
        }

        /// <summary>
        /// Forwards a toggle change to the submenu, which raises ModConfigChanged.
        /// </summary>
        public void OnModItemValueChanged()
        {
            ModsSubMenu.OnModItemChanged();
        }

        public void OnModDeleteRequest(ModMetadata mod)
        {
            ModsSubMenu.OnModDeleteRequest(mod);
        }
    }

    /// <summary>
    /// Cached text form of the app ID, used to build the workshop overlay link.
    /// </summary>
    private static readonly string SteamAppId = SteamManager.AppID.ToString();

    /// <summary>
    /// Panel size; it also fixes the row width through ModItem.Size.
    /// </summary>
    public static readonly Vector2 Size =
        new(340, 400);
    private GameObject ModMenu;
    private MainMenuController MainMenuController;
    private ModItemList ModList;
    private ListViewController ModListController;
    private TextRenderer ModLabel;
    private GameObject ReloadLocalButtonContainer;

    /// <summary>
    /// Sets this sub menu's appearance.
    /// </summary>
    /// <param name="menuContainer"></param>
    /// <param name="mainMenuController"></param>
    public void InitializeModsSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
    {
        this.MainMenuController = mainMenuController;

        // ModMenu is pinned to Size by giving its layout element equal minimum and preferred
        // sizes.
        ModMenu = UIFactory.CreateEmpty("Mods Menu", menuContainer);

        Image modMenuImage = ModMenu.AddComponent<Image>();
        modMenuImage.SetConcise(UnityEngine.Color.black, UIFactory._BorderSprite);
        LayoutElement modMenuLayoutElement = ModMenu.AddComponent<LayoutElement>();
        modMenuLayoutElement.SetConcise(Size.x, Size.y, Size.x, Size.y);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ModMenu, childAlignment: TextAnchor.MiddleCenter, controlWidth: true, controlHeight: false);

        GameObject modContentContainer = UIFactory.CreateEmpty("Contents", ModMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(modContentContainer, childAlignment: TextAnchor.MiddleCenter);
        UIFactory.AddContentSizeFitter(modContentContainer);

        var header = TextRenderer.CreateWithinContainer(modContentContainer);
        header.InitializeTextRenderer(text: LazyText.Get(Parameters.GetString("Main.NewGame.ChooseMods.Title")));
        header.ContainerLayoutElement.SetConcise(300, 0, 0, 32);

        // The subscription help text and the workshop button exist only when Steam is in use.
        if (FeatureToggles.UseSteam)
        {
            var steamHelpLabel = TextRenderer.CreateWithinContainer(
                modContentContainer,
                new Color(0, 0, 0, 0.5f));

            steamHelpLabel.InitializeTextRenderer(
                textType: TextType.Body,
                text: LazyText.Get(Parameters.GetString("Main.NewGame.ChooseMods.SubscriptionHelpLabel")));

            steamHelpLabel.ContainerLayoutElement.SetConcise(flexibleWidth: Size.x, minHeight: 80);

            // The global:: prefix reaches the static AddButton on the MainMenuController type,
            // because the field of the same name hides it here.
            ButtonController workshopButton =
                global::MainMenuController.AddButton(modContentContainer, Parameters.GetString("Main.NewGame.ChooseMods.SteamWorkshopButton"), true);

            workshopButton.Clicked += SteamWorkshopButton_Clicked;
        }

        ModLabel = TextRenderer.CreateWithinContainer(
            modContentContainer,
            new Color(0, 0, 0, 0.5f));

        ModLabel.InitializeTextRenderer(
            textType: TextType.Body,
            text: LazyText.Get(Parameters.GetString("Main.NewGame.ChooseMods.EnablingModsHelpLabel")));

        // Pads the label 8 pixels on each side.
        ModLabel.margin = new Vector4(8, 8, 8, 8);

        ModLabel.ContainerLayoutElement
            .SetConcise(flexibleWidth: Size.x, minHeight: 48);

        // Rows place their tooltips on the main menu's tooltip canvas.
        ModList =
            new ModItemList() { TooltipCanvasObject = mainMenuController.TooltipCanvasObject, ModsSubMenu = this };

        ModListController =
            ListViewController.Create(modContentContainer);

        ModListController.InitializeListViewController(ModList);

        ModListController.SetBackgroundColor(new Color(0, 0, 0, 0.5f));

        ColorBlock modScrollbarSelectorColorBlock =
            new()
            {
                normalColor = new Color(1f, 0.5f, 0, 0.5f),
                highlightedColor = new Color(1f, 0.5f, 0, 0.5f),
                pressedColor = new Color(1f, 0.5f, 0, 0.25f),
                disabledColor = new Color(0, 0, 0, 0.25f),
                colorMultiplier = 1
            };

        // The scrollbar handle uses the same orange as the row highlights, with a faint pink
        // track.
        ModListController.SetScrollBarColors(modScrollbarSelectorColorBlock, new Color(1f, 0.5f, 0.5f, 0.2f));

        var listLayoutElement = ModListController.gameObject.AddComponent<LayoutElement>();
        listLayoutElement.SetConcise(flexibleWidth: Size.x, minHeight: 468, preferredWidth: Size.x,
                                       preferredHeight: 468);

        ReloadLocalButtonContainer        = UIFactory.CreateEmpty("Reload Button Container", modContentContainer);
        var reloadLayoutElement = ReloadLocalButtonContainer.AddComponent<LayoutElement>(); //Compelled to do this because if I position this in a fixed parent, it's just gonna disable the layout element on the stupid thing.
        reloadLayoutElement.SetConcise(ignoreLayout: false, minHeight: 32);

        var reloadButtonController = UIFactory.CreateWithComponent<TextStyledButtonController>(ReloadLocalButtonContainer);
        reloadButtonController.Text  = FeatureToggles.UseSteam
            ?
                Parameters.GetString("Main.NewGame.ChooseMods.ReloadButton.Steam")
            :
                Parameters.GetString("Main.NewGame.ChooseMods.ReloadButton.NonSteam");

        // Centres the button in the panel width: it starts at 64 and is 340 - 128 = 212 wide,
        // leaving 64 on each side.
        UIFactory.SetPositionInFixedParent(reloadButtonController.gameObject, new Rect(64, 0, Size.x - 128, 32));
        reloadButtonController.Clicked += ReloadLocalButton_Clicked;

        reloadButtonController.HighlightColor = new Color(1f, 0.5f, 0f, 1);

        // The list refreshes whenever the workshop reports a mod update.
        SteamManager.Workshop.ModUpdated += Workshop_ModUpdated;

        // The panel starts hidden until Open is called.
        Close();
    }

    private void SteamWorkshopButton_Clicked(object sender, PointerEventData eventData)
    {
        SteamFriends.ActivateGameOverlayToWebPage(
            "https://steamcommunity.com/app/" + SteamAppId + "/workshop/",
            EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
    }

    private void ReloadLocalButton_Clicked(object sender, PointerEventData eventData)
    {
        // Rescans the mod library first so the refresh picks up added or removed local mods.
        ModLibrary.ReloadLibraryLazy();
        RefreshModList();
    }

    private void Workshop_ModUpdated()
    {
        RefreshModList();
    }

    /// <summary>
    /// True only while the panel's root object is active.
    /// </summary>
    public bool IsVisible => ModMenu.activeSelf;

    /// <summary>
    /// Raised after a toggle changes ActiveMods, and after a deletion whose Remove call returns
    /// true.
    /// </summary>
    public event Action ModConfigChanged;

    public void Close()
    {
        ModMenu.SetActive(false);
    }

    /// <summary>
    /// Also used to show the panel again after the delete dialog closes, so each opening refreshes
    /// the list.
    /// </summary>
    public void Open()
    {
        Close();
        ModMenu.SetActive(true);

        // The reload button row appears only when dev tools are enabled in settings.
        ReloadLocalButtonContainer.gameObject.SetActive(Settings.IsDevToolsEnabled);

        RefreshModList();
    }

    /// <summary>
    /// Rebuilds the rows from the library, then prunes ActiveMods of IDs the library no longer
    /// knows, so the rows' checked states read a cleaned list. The enabling-mods help label shows
    /// only when there is at least one mod, and ReloadData rebinds every visible row.
    /// </summary>
    private void RefreshModList()
    {
        ModList.ModList.Clear();
        ModLibrary.AppendMods(ModList.ModList);
        CleanActiveMods();
        ModLabel.ContainerObject.SetActive(ModList.ModList.Count > 0);
        ModListController.ReloadData();
    }

    private void OnModItemChanged()
    {
        // Raised only when something has subscribed.
        if (ModConfigChanged != null)
        {
            ModConfigChanged();
        }
    }

    private void OnModDeleteRequest(ModMetadata mod)
    {
        // The panel is hidden while the confirmation dialog is shown; both the confirm and cancel
        // callbacks reopen it.
        Close();

        MainMenuController.ConfirmCloseSubMenu.Open(
            () =>
            {
                // The mod is taken out of ActiveMods before deletion, and listeners hear of it
                // only when Remove returns true.
                if (PlayerPrefsStringList.Remove("ActiveMods", mod.StagingID) && ModConfigChanged != null)
                {
                    ModConfigChanged();
                }

                // Opening again after deleting refreshes the list, so the deleted row disappears.
                ModLibrary.DeleteMod(mod);
                Open();
            },
            true,
            () =>
            {
                Open();
            },
            LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultTitle")),
            LazyText.Get(
            string.Format(Parameters.GetString("Main.NewGame.ChooseMods.ConfirmDeleteMod.Message"), mod.Name)));
    }

    /// <summary>
    /// Public and static, so ActiveMods can be cleaned without a submenu instance.
    /// </summary>
    public static void CleanActiveMods()
    {
        // Walks backwards so RemoveAt does not shift entries not yet checked. With three entries
        // where 0 and 2 name missing mods, i = 2 is removed, 1 kept and 0 removed, leaving one
        // entry.
        for (int i = PlayerPrefsStringList.GetCount("ActiveMods") - 1; i >= 0; i--)
        {
            if (ModLibrary.GetMod(PlayerPrefsStringList.Get("ActiveMods", i)) == null)
            {
                PlayerPrefsStringList.RemoveAt("ActiveMods", i);
            }
        }
    }
}
