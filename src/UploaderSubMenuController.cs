/*
 * Lets the player pick one of their own local mods and publish it to the Steam Workshop, creating
 * the workshop item first when the mod has none yet. InitializeUploaderSubMenuController builds a
 * picker panel, a details panel and an uploading overlay, then starts a coroutine that polls every
 * half second. While the picker is visible, each poll either hides the list because an editor
 * process is running or refreshes the list from ModLibrary. Clicking a row makes that mod
 * CurrentMod, the target of every later rename, upload and page button. Uploading is asynchronous:
 * each Steam request registers a CallResult whose callback continues the chain and finally hides
 * the overlay.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Steamworks;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Creator;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal class UploaderSubMenuController : SubMenuController
{
	/// <summary>
	/// Both panels are 340 by 400; the width also sizes the text rows and the spacer inside the
	/// details panel.
	/// </summary>
	public static readonly Vector2 Size = new Vector2(340f, 400f);
	public static readonly Vector2 DetailsSize = new Vector2(340f, 400f);
	private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(UploaderSubMenuController));
	private const uint SteamAppId = SteamManager.AppID;
	
	/// <summary>
	/// Pooled list row that shows one mod's name as a full-size button and reports clicks back
	/// through its owning ModItemList; one instance is reused for many rows, so InitializeModItem
	/// replaces its per-row state.
	/// </summary>
	private class ModItem : PooledBehaviour
	{
		/// <summary>
		/// Rows are 20 narrower than the mods submenu and 40 high.
		/// </summary>
		public static readonly Vector2 Size = new Vector2(ModsSubMenuController.Size.x - 20f, 40f);
		
		private ButtonController Button;
		private ModItemList ModItemList;
		private ModMetadata Mod;
		
		private void Awake()
		{
			name = "Mod Item";
			// A RectTransform is added if missing before the button is stretched over the row and
			// the row is sized.
			if (gameObject.GetComponent<RectTransform>() == null)
			{
				gameObject.AddComponent<RectTransform>();
			}
			
			// The click handler is subscribed once in Awake, which runs once per instance, so
			// reusing the row from the pool never adds a second handler.
			Button = MainMenuController.AddButton(gameObject, null, true);
			Button.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
			Button.Clicked += Button_Clicked;
			gameObject.SetSize(Size);
		}
		
		/// <summary>
		/// Called on each reuse of the row; Mod and ModItemList are overwritten so a click always
		/// reports the mod currently displayed.
		/// </summary>
		public void InitializeModItem(ModItemList modItemList, bool showBack, ModMetadata mod)
		{
			ModItemList = modItemList;
			Mod = mod;
			Button.SetText(mod.Name);
		}

		private void Button_Clicked(object sender, PointerEventData eventData)
		{
			ModItemList.OnModItemClicked(Mod);
		}
	}
	
	/// <summary>
	/// Data source for the list view: it owns ModList, hands out pooled ModItem cells and forwards
	/// row clicks to the owning submenu, which must be assigned to UploaderSubMenu before any
	/// click.
	/// </summary>
	private class ModItemList : IListViewController
	{
		public UploaderSubMenuController UploaderSubMenu;
		public readonly List<ModMetadata> ModList = new List<ModMetadata>();
		
		ExtendedBehaviour IListViewController.CreateCell(string cellType)
		{
			// Cells come from the global pool and return to it in DestroyCell, so a ModItem's
			// Awake runs only when the pool creates a new instance.
			return MainManager.GlobalObjectPool.Get<ModItem>();
		}

		void IListViewController.DestroyCell(ExtendedBehaviour cell)
		{
			MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
		}

		Vector2 IListViewController.GetCellSize()
		{
			// Two units are added to the row height as spacing, so 40-high rows take 42 each.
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
			var modItem = cell as ModItem;
			// index % 2 == 0 is true for rows 0, 2, 4 and false for odd rows.
			modItem.InitializeModItem(this, index % 2 == 0, ModList[index]);
		}
		
		public void OnModItemClicked(ModMetadata mod)
		{
			UploaderSubMenu.OnModItemClicked(mod);
		}
	}

	private GameObject ChooseModMenu;
	private TextRenderer CantChooseModMessage;
	private ModItemList ModList;
	private ListViewController ModListController;
	private GameObject ModDetailsMenu;
	private InputFieldController ModNameController;
	/// <summary>
	/// Null until a row is clicked; the details buttons and both upload callbacks read it.
	/// </summary>
	private ModMetadata CurrentMod;
	private ButtonController UploadButton;
	private ButtonController WorkshopTermsButton;
	private ButtonController SteamPageButton;
	private Image UploadingOverlay;
	private TextRenderer UploadFailedMessage;
	/// <summary>
	/// Starts true so the first fetch re-reads the library; set again while an editor is running so
	/// the library is re-read after it closes, and cleared by each ReloadModList that gets past the
	/// Steam check.
	/// </summary>
	private bool ReloadModLibraryOnNextFetch = true;
	/// <summary>
	/// The pending CallResults stay referenced from these fields while their requests are
	/// outstanding.
	/// </summary>
	private CallResult<CreateItemResult_t> CreateItemCallResult;
	private CallResult<SubmitItemUpdateResult_t> SubmitItemUpdateCallResult;
	
	/// <summary>
	/// Builds the whole submenu once; it must run before Open, because Open, Close and the polling
	/// coroutine use the panels created here.
	/// </summary>
	public void InitializeUploaderSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
	{
		// Create choose mod menu
		ChooseModMenu = UIFactory.CreateEmpty("Choose Mod to Upload Menu", menuContainer);
		ChooseModMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
		ChooseModMenu.AddComponent<LayoutElement>().SetConcise(Size.x, Size.y, Size.x, Size.y);
		ChooseModMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, false, true, true, 0f);
		
		// Create 'Contents' container
		var chooseModMenuContents = UIFactory.CreateEmpty("Contents", ChooseModMenu);
		chooseModMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 4f);
		chooseModMenuContents.AddContentSizeFitter(fitModeHeight: ContentSizeFitter.FitMode.PreferredSize);
		
		// Create title
		var title = TextRenderer.CreateWithinContainer(chooseModMenuContents);
		title.InitializeTextRenderer(null, TextType.Heading, TMPro.TextAlignmentOptions.Center, LazyText.Get("CHOOSE MOD TO UPLOAD"));
		title.ContainerLayoutElement.SetConcise(300f, 0, 0, 32f);
		
		// Create mod list container
		ModList = new ModItemList();
		ModList.UploaderSubMenu = this;
		ModListController = ListViewController.Create(chooseModMenuContents);
		ModListController.InitializeListViewController(ModList);
		ModListController.SetBackgroundColor(new Color(0, 0, 0, 0));
		ModListController.gameObject.AddComponent<LayoutElement>().SetConcise(Size.x, 500, Size.x, 500);
		
		// Create can't choose mod text
		CantChooseModMessage = TextRenderer.CreateWithinContainer(chooseModMenuContents, new Color(0f, 0f, 0f, 0.5f));
		CantChooseModMessage.InitializeTextRenderer(null, TextType.Regular, TMPro.TextAlignmentOptions.Center, LazyText.Get(
			"Please close any open instance of the editor (Star Dynasties Creator) to upload your work"));
		CantChooseModMessage.margin = new Vector4(32f, 32f, 32f, 32f);
		CantChooseModMessage.ContainerLayoutElement.SetConcise(Size.x, 500, Size.x, 500);
		
		// Create mod details menu
		ModDetailsMenu = UIFactory.CreateEmpty("Mod Details Menu", menuContainer);
		ModDetailsMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
		ModDetailsMenu.AddComponent<LayoutElement>().SetConcise(DetailsSize.x, DetailsSize.y, DetailsSize.x, DetailsSize.y);
		ModDetailsMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, false, true, true, 0f);
		
		// Create 'Contents' container
		var modDetailsMenuContents = UIFactory.CreateEmpty("Contents", ModDetailsMenu);
		modDetailsMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 8f);
		modDetailsMenuContents.AddContentSizeFitter(fitModeHeight: ContentSizeFitter.FitMode.PreferredSize);
		
		// Create title
		var modDetailsTitle = TextRenderer.CreateWithinContainer(modDetailsMenuContents);
		modDetailsTitle.InitializeTextRenderer(null, TextType.Heading, TMPro.TextAlignmentOptions.Center, LazyText.Get("MOD DETAILS"));
		modDetailsTitle.ContainerLayoutElement.SetConcise(300f, 0, 0, 32f);
		
		// Create 'Sub Contents' container
		var modDetailsSubMenuContents = UIFactory.CreateEmpty("Sub Contents", modDetailsMenuContents);
		modDetailsSubMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 8f);
		modDetailsSubMenuContents.AddContentSizeFitter(fitModeHeight: ContentSizeFitter.FitMode.PreferredSize);
		modDetailsSubMenuContents.AddComponent<Image>().SetConcise(new Color(0f, 0f, 0f, 0.5f));
		
		// Create top spacer
		var topSpacer = UIFactory.CreateEmpty("Empty Section", modDetailsSubMenuContents);
		UIFactory.AddLayoutElement(topSpacer, Size.x);
		
		// Create upload failed message
		UploadFailedMessage = TextRenderer.CreateWithinContainer(modDetailsSubMenuContents);
		UploadFailedMessage.InitializeTextRenderer(null, TextType.Regular, TMPro.TextAlignmentOptions.TopLeft, null, 
			TextLinkMode.Inactive, Color.red);
		UploadFailedMessage.margin = new Vector4(8f, 0f, 0f, 0f);
		UploadFailedMessage.ContainerLayoutElement.SetConcise(Size.x, 48);
		// Hidden until an upload callback reports a result other than OK.
		UploadFailedMessage.ContainerObject.SetActive(false);
		
		// Create mod name section
		var modNameContainer = UIFactory.CreateEmpty("Mod Name Section", modDetailsSubMenuContents);
		UIFactory.AddLayoutElement(modNameContainer, Size.x, 32);
		var modNameText = TextRenderer.CreateWithinContainer(modNameContainer);
		modNameText.InitializeTextRenderer(null, TextType.Regular, TMPro.TextAlignmentOptions.Left, LazyText.Get("NAME:"));
		modNameText.margin = new Vector4(8f, 0f, 0f, 0f);
		modNameText.ContainerObject.SetPositionInFixedParent(new Rect(0, 0, 70, 32));
		
		// Create mod name input
		ModNameController = InputFieldController.Create(modNameContainer);
		ModNameController.CharacterLimit = 128;
		ModNameController.RestyleMenu();
		ModNameController.gameObject.SetPositionInFixedParent(new Rect(70, 0, DetailsSize.x - 75, 32));
		// ValueChanged only toggles the upload button; the name is written to the mod on
		// EditEnded.
		ModNameController.ValueChanged += ModNameController_ValueChanged;
		ModNameController.EditEnded += ModNameController_EditEnded;
		
		// Create mod name note
		var modNameNote = TextRenderer.CreateWithinContainer(modDetailsSubMenuContents);
		modNameNote.InitializeTextRenderer(null, TextType.SmallText, TMPro.TextAlignmentOptions.TopLeft, LazyText.Get(
			"<b>Note:</b> Whenever you upload changes, the name you set here will override any name you set in the Steam Workshop interface."));
		modNameNote.margin = new Vector4(8f, 0f, 8f, 0f);
		modNameNote.ContainerLayoutElement.SetConcise(Size.x, 64);
		
		// Create upload button
		UploadButton = MainMenuController.AddButton(modDetailsSubMenuContents, "UPLOAD");
		UploadButton.Clicked += UploadButton_Clicked;
		
		// Create warning note
		var warningNote = TextRenderer.CreateWithinContainer(modDetailsSubMenuContents);
		warningNote.InitializeTextRenderer(null, TextType.SmallText, TMPro.TextAlignmentOptions.TopLeft, LazyText.Get(
			"<b>Important Note:</b> Do not subscribe to the Steam Workshop item for this mod, as this may overwrite any changes you are working on."));
		warningNote.margin = new Vector4(8f, 0f, 8f, 0f);
		warningNote.ContainerLayoutElement.SetConcise(Size.x, 64);
		
		// Create workshop terms button
		WorkshopTermsButton = MainMenuController.AddButton(modDetailsSubMenuContents, "WORKSHOP TERMS OF SERVICE", true);
		WorkshopTermsButton.Clicked += WorkshopTermsButton_Clicked;

		// Create workshop terms note
		var workshopTermsNote = TextRenderer.CreateWithinContainer(modDetailsSubMenuContents);
		workshopTermsNote.InitializeTextRenderer(null, TextType.SmallText, TMPro.TextAlignmentOptions.TopLeft, LazyText.Get(
			"By submitting this item, you agree to the above."));
		workshopTermsNote.margin = new Vector4(8f, 0f, 8f, 0f);
		workshopTermsNote.ContainerLayoutElement.SetConcise(Size.x, 64);
		
		// Create steam workshop page button
		SteamPageButton = MainMenuController.AddButton(modDetailsSubMenuContents, "STEAM WORKSHOP PAGE");
		SteamPageButton.Clicked += SteamPageButton_Clicked;
		
		// Create steam workshop page note
		var steamWorkshopNote = TextRenderer.CreateWithinContainer(modDetailsSubMenuContents);
		steamWorkshopNote.InitializeTextRenderer(null, TextType.SmallText, TMPro.TextAlignmentOptions.TopLeft, LazyText.Get(
			"Make your mod publicly available, and add information such as a description, preview images and video."));
		steamWorkshopNote.margin = new Vector4(8f, 0f, 8f, 0f);
		steamWorkshopNote.ContainerLayoutElement.SetConcise(Size.x, 64);
		
		// Create uploading overlay
		UploadingOverlay = UIFactory.CreateWithComponent<Image>("Uploading Overlay", mainMenuController.Canvas.gameObject);
		UploadingOverlay.color = new Color(0f, 0f, 0f, 0.5f);
		UploadingOverlay.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
		
		// Create uploading message
		var uploadingMessage = TextRenderer.CreateWithinContainer(UploadingOverlay.gameObject);
		uploadingMessage.InitializeTextRenderer(null, TextType.LargeText, TMPro.TextAlignmentOptions.Center, 
			LazyText.Get("Publishing to Steam Workshop, please wait..."));
		uploadingMessage.ContainerObject.SetCustomStretch(0f, 0f, 1f, 1f);
		
		// Set uploading overlay inactive
		UploadingOverlay.gameObject.SetActive(false);
		
		// Kick off check to see if editor is running
		StartCoroutine(CheckIfEditorRunning());
		
		// Both panels start hidden; Open shows the picker.
		Close();
	}
	
	private void ModNameController_ValueChanged(InputFieldController modNameInput)
	{
		// Upload is enabled only while the typed text passes ModMetadata.IsValidName.
		UploadButton.SetStatus(ModMetadata.IsValidName(modNameInput.Text));
	}
	
	private void ModNameController_EditEnded(InputFieldController modNameInput)
	{
		// A rename keeps the mod's StagingID, so ReloadModList's add/remove check would see no
		// change; the forced reload makes the row show the new name.
		CurrentMod.SetName(modNameInput.Text);
		ModNameController.Text = modNameInput.Text;
		ReloadModList(forceReload: true);
	}
	
	private void UploadButton_Clicked(object sender, PointerEventData eventData)
	{
		// Nothing happens when Steam is not initialized.
		if (SteamManager.Initialized)
		{
			if (!CurrentMod.IsPublished) // Hasn't been uploaded yet, needs to create a workshop item first
			{
				// OnCreateItem continues with the new item's ID; the overlay appears only once
				// that first upload is submitted.
				CreateItemCallResult = CallResult<CreateItemResult_t>.Create(OnCreateItem);
				var result = SteamUGC.CreateItem(new AppId_t(SteamAppId), EWorkshopFileType.k_EWorkshopFileTypeCommunity);
				CreateItemCallResult.Set(result);
				Log.Debug("Submitted Create Item Request for '" + CurrentMod.Name + "'");
			}
			else
			{
				UploadCurrentPublishedMod(false);
			}
		}
	}
	
	private void WorkshopTermsButton_Clicked(object sender, PointerEventData eventData)
	{
		SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/sharedfiles/workshoplegalagreement");
	}
	
	private void SteamPageButton_Clicked(object sender, PointerEventData eventData)
	{
		// The page link uses the stored published file ID; the button is enabled only for
		// published mods, or after a successful upload.
		SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + CurrentMod.SteamPublishedFileID);
	}
	
	public void Close()
	{
		ChooseModMenu.SetActive(false);
		ModDetailsMenu.SetActive(false);
	}
	
	public void Open()
	{
		// Close resets both panels, then only the picker is shown and refreshed at once instead of
		// waiting for the next poll.
		Close();
		ChooseModMenu.SetActive(true);
		ModDetailsMenu.SetActive(false);
		UpdateContents();
	}
	
	private void OnModItemClicked(ModMetadata mod)
	{
		// The details panel opens beside the picker; the Steam page button follows whether this
		// mod is published, and any earlier failure message is cleared.
		ModDetailsMenu.SetActive(true);
		CurrentMod = mod;
		ModNameController.Text = mod.Name;
		SteamPageButton.SetStatus(CurrentMod.IsPublished);
		UploadFailedMessage.ContainerObject.SetActive(false);
	}
	
	private IEnumerator CheckIfEditorRunning()
	{
		while (true)
		{
			UpdateContents();
			// WaitForSecondsRealtime ignores Time.timeScale, so polling continues even when game
			// time is paused.
			yield return new WaitForSecondsRealtime(0.5f);
		}
	}
	
	private void UpdateContents()
	{
		// The process scan and library checks are skipped whenever the picker is hidden.
		if (ChooseModMenu.activeSelf)
		{
			if (IsAtLeastOneEditorInstanceRunning())
			{
				// Show can't publish message
				CantChooseModMessage.ContainerObject.SetActive(true);
				ModListController.gameObject.SetActive(false);
				ModDetailsMenu.gameObject.SetActive(false);
				// Marks the library for a re-read so changes saved in the editor appear once it
				// closes.
				ReloadModLibraryOnNextFetch = true;
			}
			else
			{
				// Hide message and reload list if not running editor
				CantChooseModMessage.ContainerObject.SetActive(false);
				ModListController.gameObject.SetActive(true);
				ReloadModList();
			}
		}
	}
	
	private bool IsAtLeastOneEditorInstanceRunning()
	{
		// Every running process is checked and its name is compared exactly with Creator.
		var currentProcess = System.Diagnostics.Process.GetProcesses();
		for (int i = 0; i < currentProcess.Length; i++)
		{
			Process p = currentProcess[i];
			// Reading ProcessName can throw for a process that has exited since enumeration; such
			// processes are skipped.
			try
			{
				if (p.ProcessName == "Creator")
					return true;
			}
			catch { }
		}
		
		return false;
	}
	
	/// <summary>
	/// Rebuilds the displayed rows from ModLibrary only when the set of StagingIDs differs, so the
	/// twice-a-second poll does not reload the list view every time.
	/// </summary>
	private void ReloadModList(bool forceReload = false)
	{
		if (!SteamManager.Initialized)
			return;
			
		// The pooled list, sized for 100, goes back to the pool when the using block ends; its
		// contents are copied into ModList before that.
		using (var newMods = PooledList<ModMetadata>.Get(100))
		{
			var hasChanged = false;
			if (forceReload)
			{
				// A forced reload re-reads the library and always counts as changed, skipping the
				// ownership filter and the comparison below.
				ModLibrary.ReloadLibraryLazy();
				ModLibrary.AppendMods(newMods);
				hasChanged = true;
			}
			else
			{
				if (ReloadModLibraryOnNextFetch)
					ModLibrary.ReloadLibraryLazy();
				
				ModLibrary.AppendMods(newMods);
		
				// Don't show mods by other users
				for (var i = 0; i < newMods.Count; ++i)
				{
					// Mods with an empty SteamUserID are kept; only those recorded under another
					// Steam user are removed. Example: for [mine, other, unrecorded], i=1 removes
					// the other user's mod, --i returns to 0, and the next step checks the
					// unrecorded mod that shifted into index 1.
					if (!string.IsNullOrEmpty(newMods[i].SteamUserID))
					{
						var ourSteamID = SteamUser.GetSteamID();
						if (newMods[i].SteamUserID != ourSteamID.m_SteamID.ToString())
						{
							newMods.RemoveAt(i);
							--i;
						}
					}
				}
				
				// Check for changes
				hasChanged = false;
				// Compares by StagingID only, in both directions; reordering or a change to other
				// fields such as the name is not detected.
				for (var i = 0; i < newMods.Count; ++i)
				{
					if (!IsPresent(ModList.ModList, newMods[i].StagingID)) // A mod has been added
					{
						hasChanged = true;
						break;
					}
				}
				if (!hasChanged) // only proceed if nothing has changed so far
				{
					for (var i = 0; i < ModList.ModList.Count; i++)
					{
						if (!IsPresent(newMods, ModList.ModList[i].StagingID)) // A mod has been removed
						{
							hasChanged = true;
							break;
						}
					}
				}
			}
			
			// Update mod list if necessary
			ReloadModLibraryOnNextFetch = false;
			if (hasChanged)
			{
				ModList.ModList.Clear();
				MemoryHelper.AddFromList<ModMetadata, ModMetadata>(ModList.ModList, newMods);
				ModListController.ReloadData();
			}
		}
	}
	
	/// <summary>
	/// Linear search by StagingID; called inside the loops above, the check grows with the product
	/// of the two list sizes.
	/// </summary>
	private bool IsPresent(IList<ModMetadata> modList, string stagingID)
	{
		for (var i = 0; i < modList.Count; i++)
		{
			if (modList[i].StagingID == stagingID)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Stores the current Steam user and the new published file ID on CurrentMod, then submits the
	/// first upload for it.
	/// </summary>
	private void OnCreateItem(CreateItemResult_t param, bool bIOFailure)
	{
		Log.Debug("Create Item Request Callback for '" + CurrentMod.Name + "', publishedFileID = " + param.m_nPublishedFileId);
		CurrentMod.SetSteamDataOnPublish(SteamUser.GetSteamID().m_SteamID.ToString(), param.m_nPublishedFileId.ToString());
		UploadCurrentPublishedMod(true);
	}
	
	private void UploadCurrentPublishedMod(bool isFirstTimeUpload)
	{
		ulong published_file_id;
		// If the stored ID does not parse as a ulong, nothing is submitted and the overlay stays
		// hidden.
		if (ulong.TryParse(CurrentMod.SteamPublishedFileID, out published_file_id))
		{
			var handle = SteamUGC.StartItemUpdate(new AppId_t(SteamAppId), new PublishedFileId_t(published_file_id));
			SteamUGC.SetItemTitle(handle, CurrentMod.Name);
			SteamUGC.SetItemContent(handle, CurrentMod.Path);
			// A preview.jpg in the mod folder becomes the item's preview image; without one, this
			// update sets no preview.
			if (System.IO.File.Exists(CurrentMod.Path + "/preview.jpg"))
			{
				SteamUGC.SetItemPreview(handle, CurrentMod.Path + "/preview.jpg");
			}
			// The change note is New workshop item on the first upload and Update afterwards.
			var result = SteamUGC.SubmitItemUpdate(handle, isFirstTimeUpload ? "New workshop item" : "Update");
			SubmitItemUpdateCallResult = CallResult<SubmitItemUpdateResult_t>.Create(OnItemUpdate);
			SubmitItemUpdateCallResult.Set(result);
			Log.Debug("Submitted content upload request for '" + CurrentMod.Name + "', path = '" + CurrentMod.Path + "'");
			
			// Shown only after the submit call; OnItemUpdate hides it on success and on failure.
			UploadingOverlay.gameObject.SetActive(true);
		}
	}
	
	private void OnItemUpdate(SubmitItemUpdateResult_t param, bool bIOFailure)
	{
		Log.Debug("Submit Item Update Request Callback for '" + CurrentMod.Name + "', result = " + param.m_eResult);
		UploadingOverlay.gameObject.SetActive(false);
		// Any result other than k_EResultOK shows the failure text with the EResult name; success
		// enables the page button and opens the item's workshop page in the Steam overlay.
		if (param.m_eResult != EResult.k_EResultOK)
		{
			UploadFailedMessage.ContainerObject.SetActive(true);
			UploadFailedMessage.SetText(LazyText.Get("Upload failed, error code: " + param.m_eResult));
		}
		else
		{
			UploadFailedMessage.ContainerObject.SetActive(false);
			SteamPageButton.SetStatus(true);
			SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + CurrentMod.SteamPublishedFileID);
		}
	}
}
