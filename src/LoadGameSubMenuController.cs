/*
 * Runs the load-game menu as three panels under one container: a dynasty list, a save list for the
 * chosen dynasty and a delete confirmation. Open rebuilds the dynasty list from the save file
 * manager using panels taken from the global object pool. Clicking a dynasty fills the save list
 * the same way, and clicking a save raises GameLoadRequested with that save's filename. A delete
 * request from either list shows the confirmation with a separately pooled preview panel, and
 * confirming it deletes the dynasty or the single save and then calls Open again. Every pooled
 * panel is tracked in a list or field so that it can be returned to the pool before the next
 * rebuild or on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine;
using System;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using static Telmetra.StarDynasties.Engine.GameLoader;

internal class LoadGameSubMenuController : SubMenuController
{
    private GameObject ChooseDynastyMenu;
    private GameObject ChooseSaveMenu;
    private GameObject ConfirmDeleteMenu;
    /// <summary>
    /// Parent for the pooled preview of the item waiting to be deleted. It is sized 340 by 150
    /// during initialization.
    /// </summary>
    private GameObject ConfirmDeleteSavedFileSlot;

    private ScrollViewController ChooseDynastyScrollView;
    private ScrollViewController ChooseSaveScrollView;
    
    /// <summary>
    /// Panels currently shown in the two scroll views. Each stays null until the matching clear
    /// method first runs, and that method replaces it with a fresh list every time it releases the
    /// old panels.
    /// </summary>
    private List<SavedFilePanelController> ChooseDynastyFilePanelList;
    private List<SpecificSavedFilePanelController> ChooseSaveFilePanelList;

    private ButtonController ConfirmDeleteButton;
    private TextRenderer DeleteDynastyWarning;

    private TooltipController TooltipController;

    private MainMenuController MainMenuController;

    /// <summary>
    /// Chooses which delete call ConfirmDeleteButton_Clicked makes, and is set by whichever delete
    /// request handler ran last.
    /// </summary>
    private bool IsDeletingDynasty;
	/// <summary>
	/// SaveToDelete and SaveToDeleteFilePanel are always set together. CloseConfirmDeleteMenu
	/// treats a non-null SaveToDelete as the sign that the preview panel is checked out of the pool
	/// and must be released.
	/// </summary>
	private SavedGameSummary SaveToDelete;
    private PooledBehaviour SaveToDeleteFilePanel;

    /// <summary>
    /// Carries the filename of the clicked save, and this class does not load the file itself.
    /// </summary>
    public event Action<string> GameLoadRequested;

    public LoadGameSubMenuController()
		: base()
	{        
    }

    /// <summary>
    /// Builds all three panels once and leaves them hidden. The list contents are supplied later by
    /// Open and DynastySavedFileClicked, and mainMenuController is kept so it can be passed to each
    /// file panel it initializes.
    /// </summary>
    public void InitializeLoadGameSubMenuController(GameObject menu, MainMenuController mainMenuController)
    {
        MainMenuController = mainMenuController;
        
        #region Choose Dynasty Sub Menu    
        // Container
        ChooseDynastyMenu = UIFactory.CreateEmpty("Choose Dynasty Menu", menu);
        ChooseDynastyMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        ChooseDynastyMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ChooseDynastyMenu);

        // Menu Contents
        var menuContents = UIFactory.CreateEmpty("Choose Dynasty Menu Contents", ChooseDynastyMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(menuContents, childAlignment: TextAnchor.UpperLeft, spacing: -2);
        UIFactory.AddContentSizeFitter(menuContents, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        // Clips everything inside the dynasty menu contents to their rectangle.
        var chooseDynastyMenuContentsMask = menuContents.AddComponent<RectMask2D>();

        // Title
        var chooseDynastyTitle = TextRenderer.CreateWithinContainer(menuContents);
        chooseDynastyTitle.InitializeTextRenderer(null, TextType.Header2, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ChooseDynastySubMenu.Title")));        
        chooseDynastyTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32);

        // Loadable Dynasty Scroll View
        ChooseDynastyScrollView = ScrollViewController.Create(menuContents);
        ChooseDynastyScrollView.SetBorderColor(new Color(0,0,0,0));
        // A single color block is shared by the scroll bars of both scroll views.
        ColorBlock inerScrollBarColor = new ColorBlock
        {
            normalColor = new Color(1f, 0.5f, 0, 0.5f),
            highlightedColor = new Color(1f, 0.5f, 0, 0.5f),
            pressedColor = new Color(1f, 0.5f, 0, 0.25f),
            disabledColor = new Color(0, 0, 0, 0.25f),
            colorMultiplier = 1,
        };

        ChooseDynastyScrollView.gameObject.GetComponent<Image> ().color = new Color (0, 0, 0, 0.5f);
        ChooseDynastyScrollView.SetScrollBarColors(inerScrollBarColor, new Color(1f, 0.5f, 0.5f, 0.2f));
        ChooseDynastyScrollView.gameObject.AddLayoutElement(preferredHeight: 500);

        // Cant See Your Saves
        var cantSeeYourSaves = LazyText.Get(String.Format(Parameters.GetString("Menu.ChooseDynastySubMenu.CantSeeYourSaves.Tooltip"), UIFactory._TextFixedColor.ToHex()));            
        var cantSeeYourSavesLabel = TextRenderer.CreateWithinContainer(menuContents);
        cantSeeYourSavesLabel.InitializeTextRenderer(null, TextType.Header6, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ChooseDynastySubMenu.CantSeeYourSaves.Label")));
        cantSeeYourSavesLabel.ContainerLayoutElement.SetConcise(preferredHeight: 24);
        // The tooltip controller is added to this menu's own game object and is initialized with
        // the main menu's tooltip canvas.
        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController (mainMenuController.TooltipCanvasObject);
        TooltipController.SetTooltipText (cantSeeYourSavesLabel.ContainerObject, cantSeeYourSaves);
        #endregion

        #region Choose Save Sub Menu
        // Container
        ChooseSaveMenu = UIFactory.CreateEmpty("Choose Save Menu", menu);
        ChooseSaveMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        ChooseSaveMenu.AddLayoutElement(preferredWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ChooseSaveMenu);

        // Menu Contents
        var chooseSaveMenuContents = UIFactory.CreateEmpty("Choose Save Menu Contents", ChooseSaveMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(chooseSaveMenuContents, childAlignment: TextAnchor.UpperLeft, spacing: -2);
        UIFactory.AddContentSizeFitter(chooseSaveMenuContents, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        // Title
        var chooseSaveTitle = TextRenderer.CreateWithinContainer(chooseSaveMenuContents);
        chooseSaveTitle.InitializeTextRenderer(null, TextType.Header2, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ChooseSaveSubMenu.Title")));        
        chooseSaveTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32);

        // Loadable Save Scroll View
        ChooseSaveScrollView = ScrollViewController.Create(chooseSaveMenuContents);
        ChooseSaveScrollView.SetBorderColor(new Color(0,0,0,0));
        ChooseSaveScrollView.gameObject.GetComponent<Image> ().color = new Color (0, 0, 0, 0.5f);
        ChooseSaveScrollView.SetScrollBarColors(inerScrollBarColor, new Color(1f, 0.5f, 0.5f, 0.2f));
        ChooseSaveScrollView.gameObject.AddLayoutElement(preferredHeight: 500);

        // Spacer
        var chooseSaveSpacing = TextRenderer.CreateWithinContainer(chooseSaveMenuContents);
        chooseSaveSpacing.ContainerLayoutElement.SetConcise(preferredHeight: 16);

        // Confirm Delete Container
        ConfirmDeleteMenu = UIFactory.CreateEmpty("Confirm Delete Menu", menu);
        ConfirmDeleteMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        ConfirmDeleteMenu.AddLayoutElement(preferredWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ConfirmDeleteMenu);

        // Confirm Delete Contents
        var confirmDeleteMenuContents = UIFactory.CreateEmpty("Confirm Delete Menu Contents", ConfirmDeleteMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(confirmDeleteMenuContents, childAlignment: TextAnchor.UpperLeft, spacing: -2);
        UIFactory.AddContentSizeFitter(confirmDeleteMenuContents, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        // Delete Title
        var deletionTitle = TextRenderer.CreateWithinContainer(confirmDeleteMenuContents);
        deletionTitle.InitializeTextRenderer(null, TextType.Header2, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ChooseSaveSubMenu.ConfirmDelete.Button")));
        deletionTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32);
                
        // Delete Saved File Slot
        ConfirmDeleteSavedFileSlot = UIFactory.CreateEmpty("Confirm Delete Saved File", confirmDeleteMenuContents);
        ConfirmDeleteSavedFileSlot.AddLayoutElement(preferredWidth: 340, preferredHeight: 150);
        
        // Delete Dynasty Warning
        DeleteDynastyWarning = TextRenderer.CreateWithinContainer(confirmDeleteMenuContents);
        DeleteDynastyWarning.InitializeTextRenderer(null, TextType.Header6, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ChooseSaveSubMenu.ConfirmDelete.Message")));
        DeleteDynastyWarning.ContainerLayoutElement.SetConcise(preferredHeight: 48);

        // Delete Save Button
        ConfirmDeleteButton = MainMenuController.AddButton (confirmDeleteMenuContents, Parameters.GetString ("Menu.ChooseSaveSubMenu.DeleteSaveButton"));
        ConfirmDeleteButton.Clicked += ConfirmDeleteButton_Clicked;
        #endregion

        // Hides everything at startup. SaveToDelete is still null at this point, so no pool
        // release happens.
        Close();
    }

    /// <summary>
    /// Returns the list panels to the shared pool when this menu is destroyed.
    /// </summary>
    void OnDestroy()
    {
        ClearPreviousChooseDynasty ();
        ClearPreviousChooseSave ();
    }
    
    /// <summary>
    /// Hides the two lists and the confirmation. The list panels stay checked out of the pool until
    /// the next clear.
    /// </summary>
    public void Close()
    {
        ChooseDynastyMenu.SetActive(false);
        ChooseSaveMenu.SetActive(false);        
        CloseConfirmDeleteMenu ();
    }

    public void Open()
    {
        // Resetting first releases any pending deletion preview and hides the save list, so after
        // a confirmed delete the user sees only a rebuilt dynasty list.
        Close();

        ChooseDynastyMenu.SetActive(true);
        // A new container is created on each Open and is handed to the scroll view at the end of
        // the method.
        var container = UIFactory.CreateEmpty("Loadable Dynasties");
	    container.AddContentSizeFitter (ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        container.AddLayoutGroup<VerticalLayoutGroup>( 
            new RectOffset(2, 2, 2, 2), 
            TextAnchor.UpperLeft, 
            false, false, 
            true, true, 4);

        // This call must come before the loop. Besides releasing the old panels, it creates the
        // list the loop adds to, which is null before the first Open.
        ClearPreviousChooseDynasty ();

        MainManager.ResourceManager.SaveFileManager.RefreshSaveFileDictionary();
        foreach (var dynasty in MainManager.ResourceManager.SaveFileManager.GetDynasties())
        {
            SavedFilePanelController dynastyPanel = MainManager.GlobalObjectPool.Get<SavedFilePanelController>(container);
            dynastyPanel.InitializeSavedFilePanelController(dynasty, MainMenuController, true);
            ChooseDynastyFilePanelList.Add (dynastyPanel);

            // Each panel reports through its events with its game object as sender, and the
            // handlers read the summary from the component on that object.
            dynastyPanel.FileClicked += DynastySavedFileClicked;
            dynastyPanel.FileDeleteRequesed += DynastedSavedFileDeleteRequested;
        }

        ChooseDynastyScrollView.SetContents (container);
    }

    private void ClearPreviousChooseDynasty()
    {
        if (ChooseDynastyFilePanelList != null)
        {
            foreach (SavedFilePanelController panelController in ChooseDynastyFilePanelList)
            {
                MainManager.GlobalObjectPool.Release(panelController);
            }
        }
        ChooseDynastyFilePanelList = new List<SavedFilePanelController>();
    }

    /// <summary>
    /// Fills and shows the save list for the clicked dynasty while the dynasty list stays active.
    /// </summary>
    private void DynastySavedFileClicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        var savedGameSummary = ((GameObject)sender).GetComponent<SavedFilePanelController>().SavedGameSummary;

        // OK now show the next menu
        ChooseSaveMenu.SetActive (true);

        var container = UIFactory.CreateEmpty("Loadable Saves");
        container.AddContentSizeFitter (ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        container.AddLayoutGroup<VerticalLayoutGroup>( 
            new RectOffset(2, 2, 2, 2), 
            TextAnchor.UpperLeft, 
            false, false, 
            true, true, 4);

        // This also closes any open delete confirmation, since its preview may come from the
        // previously shown save list.
        ClearPreviousChooseSave ();
        foreach (var save in MainManager.ResourceManager.SaveFileManager.GetSaves(savedGameSummary))
        {
            SpecificSavedFilePanelController savePanel = MainManager.GlobalObjectPool.Get<SpecificSavedFilePanelController>(container);
            savePanel.InitializeSpecificSavedFilePanelController(save, MainMenuController, true);
            ChooseSaveFilePanelList.Add (savePanel);

            savePanel.FileClicked += SaveFileClicked;
            savePanel.FileDeleteRequesed += SaveFileDeleteRequested;
        }

        ChooseSaveScrollView.SetContents (container);
    }

	private void ClearPreviousChooseSave()
	{        
        CloseConfirmDeleteMenu ();
        if (ChooseSaveFilePanelList != null)
        {
            foreach (var panelController in ChooseSaveFilePanelList)
            {
                MainManager.GlobalObjectPool.Release(panelController);
            }
        }
        ChooseSaveFilePanelList = new List<SpecificSavedFilePanelController>();
    }

    private void SaveFileClicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        var savedGameSummary = ((GameObject)sender).GetComponent<SpecificSavedFilePanelController>().SavedGameSummary;            
        
        // Nothing happens when no listener is attached.
        if (GameLoadRequested != null)
            GameLoadRequested(MainManager.ResourceManager.SaveFileManager.GetFilename(savedGameSummary));
    }

    /// <summary>
    /// Deletes one save. Any earlier preview is released first, so switching between delete
    /// requests never leaves two previews checked out of the pool.
    /// </summary>
    private void SaveFileDeleteRequested(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        CloseConfirmDeleteMenu ();
        SaveToDelete = ((GameObject)sender).GetComponent<SpecificSavedFilePanelController>().SavedGameSummary;
        IsDeletingDynasty = false;
        ConfirmDeleteMenu.SetActive (true);
        // The dynasty warning is hidden because only one save is affected.
        DeleteDynastyWarning.ContainerObject.SetActive (false);

        // The preview is a separate pooled panel, not the clicked one, and is centered in the
        // slot. CloseConfirmDeleteMenu releases it later.
        SaveToDeleteFilePanel = MainManager.GlobalObjectPool.Get<SpecificSavedFilePanelController> (ConfirmDeleteSavedFileSlot);
        UIFactory.SetAtMidpoint (SaveToDeleteFilePanel.gameObject, 0, 0);
        (SaveToDeleteFilePanel as SpecificSavedFilePanelController).InitializeSpecificSavedFilePanelController (SaveToDelete, MainMenuController, false); 
    }

    /// <summary>
    /// Follows the same flow as SaveFileDeleteRequested but for a whole dynasty, showing the
    /// warning and using a SavedFilePanelController preview.
    /// </summary>
    private void DynastedSavedFileDeleteRequested(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        CloseConfirmDeleteMenu ();
        SaveToDelete = ((GameObject)sender).GetComponent<SavedFilePanelController>().SavedGameSummary;
        IsDeletingDynasty = true;
        ConfirmDeleteMenu.SetActive (true);
        DeleteDynastyWarning.ContainerObject.SetActive (true);

        SaveToDeleteFilePanel = MainManager.GlobalObjectPool.Get<SavedFilePanelController> (ConfirmDeleteSavedFileSlot);
        UIFactory.SetAtMidpoint (SaveToDeleteFilePanel.gameObject, 0, 0);
        (SaveToDeleteFilePanel as SavedFilePanelController).InitializeSavedFilePanelController (SaveToDelete, MainMenuController, true, false); 
     }

    /// <summary>
    /// Runs before each new delete request and from Close and ClearPreviousChooseSave. When nothing
    /// is pending it only hides the menu, and otherwise it also releases the preview and clears
    /// SaveToDelete.
    /// </summary>
    private void CloseConfirmDeleteMenu()
    {
        ConfirmDeleteMenu.SetActive (false);
        if (SaveToDelete != null)
        {
            MainManager.GlobalObjectPool.Release (SaveToDeleteFilePanel);
            SaveToDelete = null;
        }
    }

    /// <summary>
    /// Deletes the whole dynasty or the single save according to IsDeletingDynasty. Either way,
    /// Open then refreshes the save dictionary and rebuilds the list, and its Close releases the
    /// preview and clears SaveToDelete.
    /// </summary>
    private void ConfirmDeleteButton_Clicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");        
        if (IsDeletingDynasty)
        {
            MainManager.ResourceManager.SaveFileManager.DeleteDynasty (SaveToDelete);
            Open();
        }
        else
        {
            MainManager.ResourceManager.SaveFileManager.Delete (SaveToDelete);
            Open();
        }
    }
}
