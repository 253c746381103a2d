/*
 * Builds and lays out a fixed-width 400-unit popup box for a single visible update: a description
 * area, a header title with optional context and explanation icons, and an optional scene image.
 * Awake creates the widget hierarchy. InitializeUpdateBoxController must run next, because most
 * later calls use the stored GameManager. SetUpdate then stacks the parts vertically and keeps a
 * running PanelHeight; CalculateDimensions repeats that height arithmetic without touching the UI.
 * In dynamic mode the box follows a world-space map anchor every frame. In the other mode it sits
 * near the right screen edge, shifted by a clamped horizontal LockedDragOffset.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class UpdateBoxController : ExtendedBehaviour, IUpdatePanelController, IUpdateBoxFragmentSizeCalculator, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public const float Width = 400f;

	public static readonly Vector4 Margin = new Vector4(10f, 3f, 10f, 2f);

	private const float VerticalSpacing = 2f;

	private const float ButtonSpacing = 16f;

	private const float MaxDescHeight = 160f;

	public const float TruncatedSceneImageHeight = 170f;

	private const int TitleMargin = 10;

	/// <summary>
	/// Horizontal space inside the side margins: 400 - 10 - 10 = 380.
	/// </summary>
	private static readonly float ContentWidth = Width - Margin.x - Margin.z;

	private static readonly Vector2 ContentPos = new Vector2(Margin.x, Margin.y);

	private static readonly float SceneImageHeight = 225f;

	/// <summary>
	/// The image is 225 tall but centred in a 170-tall masked strip, so y = (170 - 225) / 2 = -27.5
	/// and the mask trims equal bands above and below.
	/// </summary>
	private static readonly Rect SceneImageRect = new Rect(0f, (TruncatedSceneImageHeight - SceneImageHeight) / 2f, Width, SceneImageHeight);

	private static readonly Rect ExpeditionsIconRect = new Rect(0f, 122f, 48f, 48f);

	private static readonly Vector2 ContextContainerSize = new Vector2(24f, 24f);

	private static readonly Vector2 ContextOrShownExplanationContainerMargin = new Vector2(4f, 4f);

	private static readonly Rect ContextIconRect = new Rect(2f, 2f, 20f, 20f);

	private static readonly Vector2 ShownExplanationContainerSize = new Vector2(24f, 24f);

	private static readonly Rect ShownExplanationIconRect = new Rect(2f, 2f, 20f, 20f);

	private static readonly float IconSpacing = 2f;

	private GameManager GameManager;

	private FragmentedUpdatePanelController FragmentedUpdatePanelController;

	private VisibleUpdate VisibleUpdate;

	private DecisionView Decision;

	/// <summary>
	/// World-space point the box follows in dynamic mode; OnEndDrag rewrites it when a drag ends.
	/// </summary>
	private Vector3 MapAnchor;

	private Vector2 StartDragPosition;

	/// <summary>
	/// Scaled screen offset from the projected anchor, built up during a dynamic drag and reset to
	/// zero when the drag ends or the anchor changes.
	/// </summary>
	private Vector2 DynamicDragOffset;

	/// <summary>
	/// Running total built by SetUpdate and read by SetLockedPosition, so it is only valid after
	/// SetUpdate has run.
	/// </summary>
	private float PanelHeight;

	private bool IsDynamicMode;

	private bool IsShowingOnlySummary;

	/// <summary>
	/// Time.time at the last SetUpdate; Update measures the icon pulse from it.
	/// </summary>
	private float ShowTime;

	private TooltipController TooltipController;

	private WindowController Window;

	private Image DarkBack;

	private TextRenderer TitleText;

	private Image ContextContainer;

	private Image ContextImage;

	private Image ShownExplanationContainer;

	private Image ShownExplanationImage;

	private GameObject SceneImageContainer;

	private Image SceneImage;

	private UpdateBoxDescriptionController UpdateDescriptionBox;

	private UpdateContextPanelController UpdateContextPanel;

	private IconStyledButtonController ToggleModeButton;

	private readonly LazyText LockedTooltipText = LazyText.Get(Parameters.GetString("UpdatePanel.ModeButtonTooltip.Locked"));

	private readonly LazyText DynamicTooltipText = LazyText.Get(Parameters.GetString("UpdatePanel.ModeButtonTooltip.Dynamic"));

	private Image ExpeditionsIcon;

	/// <summary>
	/// Horizontal shift of the right-anchored box in the non-dynamic mode. SetLockedPosition clamps
	/// it to be zero or negative.
	/// </summary>
	public float LockedDragOffset
	{
		get; private set;
	}

	public event Action OKButtonClicked;

	/// <summary>
	/// Each child is created under Window.Content or a container. The icon images are stretched
	/// into fixed 20x20 rects inside their 24x24 tinted containers.
	/// </summary>
	void Awake()
	{
		name = "Update Box";
		TooltipController = gameObject.AddComponent<TooltipController>();
		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
		DarkBack = UIFactory.CreateWithComponent<Image>("Dark Portion", Window.Content);
		DarkBack.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
		TitleText = TextRenderer.CreateWithinContainer(Window.Content);
		ContextContainer = UIFactory.CreateWithComponent<Image>("Context Container", Window.Content);
		ContextContainer.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
		ContextImage = UIFactory.CreateWithComponent<Image>("Context image", ContextContainer.gameObject);
		ContextImage.SetConcise(ColorLibrary.Seperator.ToColor(), MainManager.ResourceManager.GetImage("contexttree"));
		// The handler reads the VisibleUpdate field at hover time, not at Awake, so it always uses
		// the update most recently set.
		ContextImage.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += delegate(object s, PointerEventData e)
		{
			ContextImage_PointerEntered(VisibleUpdate, this, s, e);
		};
		UIFactory.SetCustomStretch(ContextImage.gameObject, new Rect(Vector2.zero, ContextContainerSize), ContextIconRect);
		ShownExplanationContainer = UIFactory.CreateWithComponent<Image>("Shown Explanation Container", Window.Content);
		ShownExplanationContainer.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
		ShownExplanationImage = UIFactory.CreateWithComponent<Image>("Shown Explanation Image", ShownExplanationContainer.gameObject);
		ShownExplanationImage.SetConcise(ColorLibrary.Seperator.ToColor(), MainManager.ResourceManager.GetImage("icon_importanceconcept"));
		UIFactory.SetCustomStretch(ShownExplanationImage.gameObject, new Rect(Vector2.zero, ShownExplanationContainerSize), ShownExplanationIconRect);
		SceneImageContainer = UIFactory.CreateEmpty("Masked Scene Image", Window.Content);
		SceneImageContainer.AddComponent<RectMask2D>();
		SceneImage = UIFactory.CreateWithComponent<Image>(SceneImageContainer);
		UIFactory.SetPositionInFixedParent(SceneImage.gameObject, SceneImageRect);
		ExpeditionsIcon = UIFactory.CreateWithComponent<Image>("Expeditions Icon", SceneImageContainer);
		UIFactory.SetPositionInFixedParent(ExpeditionsIcon.gameObject, ExpeditionsIconRect);
		ExpeditionsIcon.sprite = MainManager.ResourceManager.GetImage("expeditions");
		ExpeditionsIcon.color = ColorLibrary.GetColor(HouseRole.Scout).ToColor();
		ExpeditionsIcon.gameObject.AddComponent<PointerClickHandler>().PointerClicked += ExpeditionsIcon_PointerClicked;
		UpdateDescriptionBox = UIFactory.CreateWithComponent<UpdateBoxDescriptionController>(Window.Content);
		ToggleModeButton = UIFactory.CreateWithComponent<IconStyledButtonController>(Window.Content);
		ToggleModeButton.Icon.color = ColorLibrary.UIHighlighted.ToColor();
		ToggleModeButton.Margin = 0f;
		ToggleModeButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
		ToggleModeButton.Clicked += ToggleModeButton_Clicked;
	}

	/// <summary>
	/// Every later GameManager access depends on this call, and Awake must have created the widgets
	/// first. The LockUnlocked subscription lets a tutorial unlock refresh the box.
	/// </summary>
	public void InitializeUpdateBoxController(GameManager gameManager, FragmentedUpdatePanelController fragmentedUpdatePanelController)
	{
		GameManager = gameManager;
		FragmentedUpdatePanelController = fragmentedUpdatePanelController;
		TooltipController.InitializeTooltipController(GameManager);
		Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.NoDownwardShadow, WindowBackgroundController.SigilType.Normal, false, WindowController.HeaderType.Simple, true, false);
		TitleText.InitializeTextRenderer(GameManager, TextType.Header);
		UpdateDescriptionBox.InitializeUpdateBoxDescriptionController(GameManager, this);
		LazyText lazyText = LazyText.Get(Parameters.GetString("Expeditions.UpdateIndicator.Tooltip"));
		lazyText.AppendClickForTopic("expeditionevents");
		TooltipController.SetTooltipText(ExpeditionsIcon.gameObject, lazyText);
		GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;
	}

	private void Update()
	{
		if (IsDynamicMode)
		{
			// Places the box so its horizontal centre sits over the anchor's screen point, with
			// its bottom at the anchor's height, plus any drag offset.
			Vector2 anchorOnScreen = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
			UIFactory.SetPositionFromBottomLeft(gameObject, anchorOnScreen.x - Width / 2f + DynamicDragOffset.x, anchorOnScreen.y + DynamicDragOffset.y);
		}
		// Pulse period is 1.5 s measured from ShowTime, so each new update restarts the animation.
		// The first half fades from the scout colour towards white; the second half lerps back
		// starting at t = 0.25 (pulseTime - 0.5), so the colour jumps at the midpoint rather than
		// reversing smoothly.
		float pulseTime = (Time.time - ShowTime) % 1.5f;
		if (pulseTime < 0.75f)
		{
			ExpeditionsIcon.color = Color.Lerp(ColorLibrary.GetColor(HouseRole.Scout).ToColor(), Color.white, pulseTime);
		}
		else
		{
			ExpeditionsIcon.color = Color.Lerp(Color.white, ColorLibrary.GetColor(HouseRole.Scout).ToColor(), pulseTime - 0.5f);
		}
	}

	/// <summary>
	/// Creates the context panel once on first hover and reinitializes it on every hover. It then
	/// places the panel at the icon's top-left corner, which is index 1 of GetWorldCorners.
	/// </summary>
	private void ContextImage_PointerEntered(VisibleUpdate visibleUpdate, UpdateBoxController updateBoxController, object s, PointerEventData e)
	{
		if (UpdateContextPanel == null)
		{
			UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
		}
		UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, VisibleUpdate.Graph, VisibleUpdate, "Context", true, false);
		Vector2 actualSize = UpdateContextPanel.ActualSize;
		Vector3[] iconCorners = new Vector3[4];
		ContextImage.GetComponent<RectTransform>().GetWorldCorners(iconCorners);
		// X is the icon's left edge in scaled units, minus 1, clamped to [0, screenWidth -
		// panelWidth]. Y converts the icon's top into a top-relative negative offset by
		// subtracting the canvas height, clamped to [-(screenHeight - panelHeight), 0] so the
		// panel stays on screen.
		Vector2 anchoredPosition = new Vector2(Math.Max(0f, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - actualSize.x, iconCorners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1f)), Math.Min(0f, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + actualSize.y, -1f * ((RectTransform)GameManager.MainUICanvas.transform).rect.height + iconCorners[1].y / MainManager.UIScaleManager.ScaleMultiplier)));
		UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Flips the global mode setting and, when the setting becomes true, seeds LockedDragOffset
	/// before the owner rebuilds through OnModeChanged.
	/// </summary>
	private void ToggleModeButton_Clicked(object sender, PointerEventData eventData)
	{
		Settings.Prototyping_NewEventSystem_SideEvent = !Settings.Prototyping_NewEventSystem_SideEvent;
		if (Settings.Prototyping_NewEventSystem_SideEvent)
		{
			if (MainManager.UIScaleManager.ScaledScreenWidth < 1600f)
			{
				LockedDragOffset = 0f;
			}
			else
			{
				// The offset is chosen so SetLockedPosition's x, screenWidth - 400 + offset,
				// equals anchorX - 200: the same left edge the box had over its anchor. Example:
				// anchorX 900 on a 1920 screen gives 900 + 200 - 1920 = -820, so x = 700.
				Vector2 anchorOnScreen = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
				LockedDragOffset = anchorOnScreen.x + Width / 2f - MainManager.UIScaleManager.ScaledScreenWidth;
			}
		}
		GameManager.Game.TutorialStateManager.Increment(TutorialCounter.SideEventModeToggled);
		FragmentedUpdatePanelController.OnModeChanged();
	}

	/// <summary>
	/// Re-runs SetUpdate with the stored arguments so the box is rebuilt once the expedition
	/// tutorial lock opens. This also resets ShowTime and restarts the pulse.
	/// </summary>
	private void TutorialStateManager_LockUnlocked(TutorialLock tutorialLock)
	{
		if (tutorialLock == TutorialLock.ExpeditionUpdateSeen && VisibleUpdate != null)
		{
			SetUpdate(VisibleUpdate, Decision, IsShowingOnlySummary, IsDynamicMode);
		}
	}

	private void ExpeditionsIcon_PointerClicked(object sender, PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud("expeditionevents");
	}

	/// <summary>
	/// Must keep the same height steps as SetUpdate: bottom margin, description, title margin,
	/// title (at least 40), scene strip unless summary-only, then top margin. It measures the title
	/// from a string, so no widget text changes.
	/// </summary>
	public Vector2 CalculateDimensions(VisibleUpdate update, DecisionView decision, bool showOnlySummary)
	{
		float height = Margin.w;
		height += UpdateDescriptionBox.CalculateHeight(update, decision, showOnlySummary);
		height += TitleMargin;
		float titleWidth = ContentWidth;
		// The title may extend 10 units into the right margin, less 4 units of icon inset on each
		// side. It then loses 24 per icon and 2 more when both icons show. Both icons: 380 + 10 -
		// 8 - 2 - 24 - 24 = 332. Context only: 358.
		if (update.HasContext || HasShownExplanation(update))
		{
			titleWidth += Margin.z - ContextOrShownExplanationContainerMargin.x * 2f;
		}
		if (update.HasContext && HasShownExplanation(update))
		{
			titleWidth -= IconSpacing;
		}
		if (update.HasContext)
		{
			titleWidth -= ContextContainerSize.x;
		}
		if (HasShownExplanation(update))
		{
			titleWidth -= ShownExplanationContainerSize.x;
		}
		height += Math.Max(40f, TitleText.GetPreferredValues((showOnlySummary ? update.Summary : update.Title).ToString(), titleWidth, 0).y + 20f);
		if (!showOnlySummary)
		{
			height += TruncatedSceneImageHeight;
		}
		height += Margin.y;
		return new Vector2(Width, height);
	}

	/// <summary>
	/// Stores the arguments for later refreshes and drags, then places each part at the running
	/// PanelHeight offset in order: description, title, icons, scene image, toggle button. It
	/// finishes by sizing the box and, in the non-dynamic mode, positioning it.
	/// </summary>
	public void SetUpdate(VisibleUpdate update, DecisionView decision, bool showOnlySummary, bool isDynamicMode)
	{
		VisibleUpdate = update;
		Decision = decision;
		IsShowingOnlySummary = showOnlySummary;
		IsDynamicMode = isDynamicMode;
		ShowTime = Time.time;
		PanelHeight = Margin.w;
		float descriptionHeight = UpdateDescriptionBox.Set(update, decision, showOnlySummary);
		UIFactory.SetPositionInFixedParent(UpdateDescriptionBox.gameObject, new Rect(0f, PanelHeight, Width, descriptionHeight));
		PanelHeight += descriptionHeight;
		PanelHeight += TitleMargin;
		if (!showOnlySummary)
		{
			Window.SetSigilType(WindowBackgroundController.SigilType.Normal);
		}
		else
		{
			Window.SetSigilType(WindowBackgroundController.SigilType.None);
		}
		// The darker backdrop covers only the band from the top of the box through the description
		// and title margin.
		UIFactory.SetPositionInFixedParent(DarkBack.gameObject, new Rect(0f, 0f, Width, PanelHeight));
		TitleText.SetText(showOnlySummary ? update.Summary : update.Title);
		float titleWidth = ContentWidth;
		if (update.HasContext || HasShownExplanation(update))
		{
			titleWidth += Margin.z - ContextOrShownExplanationContainerMargin.x * 2f;
		}
		if (update.HasContext && HasShownExplanation(update))
		{
			titleWidth -= IconSpacing;
		}
		if (update.HasContext)
		{
			titleWidth -= ContextContainerSize.x;
		}
		if (HasShownExplanation(update))
		{
			titleWidth -= ShownExplanationContainerSize.x;
		}
		// The title band is its text's preferred height plus 20 padding, never under 40.
		float titleHeight = Math.Max(40f, TitleText.GetPreferredValues(titleWidth, 0).y + 20f);
		UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, new Rect(ContentPos.x, PanelHeight, titleWidth, titleHeight));
		PanelHeight += titleHeight;
		if (VisibleUpdate.HasContext)
		{
			ContextContainer.gameObject.SetActive(true);
			// Vertical position centres the 24-unit icon in the title band. With titleHeight 40
			// its offset is PanelHeight - 24 - 8.
			UIFactory.SetPositionInFixedParent(ContextContainer.gameObject, new Rect(Width - ContextOrShownExplanationContainerMargin.x - ContextContainerSize.x, PanelHeight - ContextContainerSize.y - (titleHeight - ContextContainerSize.y) / 2f, ContextContainerSize.x, ContextContainerSize.y));
		}
		else
		{
			ContextContainer.gameObject.SetActive(false);
		}
		if (HasShownExplanation(update))
		{
			ShownExplanationContainer.gameObject.SetActive(true);
			if (VisibleUpdate.HasContext)
			{
				// With both icons shown, the explanation icon sits left of the context icon with 2
				// units between them.
				UIFactory.SetPositionInFixedParent(ShownExplanationContainer.gameObject, new Rect(Width - ContextOrShownExplanationContainerMargin.x - ShownExplanationContainerSize.x - ContextContainerSize.x - IconSpacing, PanelHeight - ShownExplanationContainerSize.y - (titleHeight - ShownExplanationContainerSize.y) / 2f, ShownExplanationContainerSize.x, ShownExplanationContainerSize.y));
			}
			else
			{
				UIFactory.SetPositionInFixedParent(ShownExplanationContainer.gameObject, new Rect(Width - ContextOrShownExplanationContainerMargin.x - ShownExplanationContainerSize.x, PanelHeight - ShownExplanationContainerSize.y - (titleHeight - ShownExplanationContainerSize.y) / 2f, ShownExplanationContainerSize.x, ShownExplanationContainerSize.y));
			}
			LazyText explanation = LazyText.Get();
			update.AppendShownExplanation(explanation);
			TooltipController.SetTooltipText(ShownExplanationContainer.gameObject, explanation);
		}
		else
		{
			ShownExplanationContainer.gameObject.SetActive(false);
		}
		if (showOnlySummary)
		{
			SceneImage.gameObject.SetActive(false);
			ExpeditionsIcon.gameObject.SetActive(false);
		}
		else
		{
			SceneImage.gameObject.SetActive(true);
			SceneImage.sprite = update.GetSceneSprite();
			UIFactory.SetPositionInFixedParent(SceneImageContainer, new Rect(0f, PanelHeight, Width, TruncatedSceneImageHeight));
			ExpeditionsIcon.gameObject.SetActive(update.HasParameter("__EXPEDITIONSEVENT__"));
			// Fits the sprite to cover the 400x170 strip (aspect about 2.35) and centres it so the
			// mask crops the overflow. A wider sprite gets height 170 and centred negative x. A
			// narrower one gets width 400 and height 400/aspect; for example 16:9 gives 225 tall
			// at y = -27.5. A missing sprite uses aspect 1.
			float areaAspect = Width / TruncatedSceneImageHeight;
			float imageAspect = ((SceneImage.sprite == null) ? 1f : (SceneImage.sprite.rect.width / SceneImage.sprite.rect.height));
			if (imageAspect > areaAspect)
			{
				UIFactory.SetPositionInFixedParent(SceneImage.gameObject, new Rect((Width - TruncatedSceneImageHeight * imageAspect) * 0.5f, 0f, TruncatedSceneImageHeight * imageAspect, TruncatedSceneImageHeight));
			}
			else
			{
				UIFactory.SetPositionInFixedParent(SceneImage.gameObject, new Rect(0f, (TruncatedSceneImageHeight - Width / imageAspect) * 0.5f, Width, Width / imageAspect));
			}
			PanelHeight += TruncatedSceneImageHeight;
		}
		PanelHeight += Margin.y;
		ToggleModeButton.gameObject.SetActive(!showOnlySummary);
		if (IsDynamicMode)
		{
			ToggleModeButton.Icon.sprite = MainManager.ResourceManager.GetImage("update_locked");
			TooltipController.SetTooltipText(ToggleModeButton.gameObject, DynamicTooltipText);
		}
		else
		{
			ToggleModeButton.Icon.sprite = MainManager.ResourceManager.GetImage("update_dynamic");
			TooltipController.SetTooltipText(ToggleModeButton.gameObject, LockedTooltipText);
		}
		// Fixed 12x12 button at x 379, so its right edge is 9 units inside the box.
		UIFactory.SetPositionInFixedParent(ToggleModeButton.gameObject, new Rect(379f, PanelHeight - 23f, 12f, 12f));
		UIFactory.SetSize(base.gameObject, new Vector2(Width, PanelHeight));
		if (!IsDynamicMode)
		{
			SetLockedPosition();
		}
	}

	/// <summary>
	/// Calling Update directly repositions the box at once instead of on the next frame; the drag
	/// offset is cleared so it doesn't carry over to the new anchor.
	/// </summary>
	public void SetMapAnchor(Vector3 anchor)
	{
		MapAnchor = anchor;
		DynamicDragOffset = Vector2.zero;
		Update();
	}

	/// <summary>
	/// Passes the full screen width, which SetLockedPosition clamps down to 0, so the box ends up
	/// flush with the right edge.
	/// </summary>
	public void SetLockedOffsetToRight()
	{
		LockedDragOffset = MainManager.UIScaleManager.ScaledScreenWidth;
		SetLockedPosition();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (IsDynamicMode)
		{
			StartDragPosition = eventData.position.Scale();
		}
	}

	/// <summary>
	/// A dynamic drag stores total displacement from the drag start, in scaled units. In the other
	/// mode only horizontal motion counts: each frame's delta is divided by the UI scale and added
	/// to the offset.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (IsDynamicMode)
		{
			DynamicDragOffset = eventData.position.Scale() - StartDragPosition;
		}
		else if (Screen.width >= 1600f)
		{
			LockedDragOffset += eventData.delta.x / MainManager.UIScaleManager.ScaleMultiplier;
			SetLockedPosition();
		}
	}

	/// <summary>
	/// Folds the drag offset into MapAnchor. It takes the anchor's screen point plus the offset,
	/// unscales it, and maps it back into the world. Passing the camera's negated z as depth
	/// reaches the plane at z = 0 when the camera sits on negative z. The result is clamped to the
	/// camera bounds and the offset cleared, so the box doesn't jump.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData)
	{
		if (IsDynamicMode)
		{
			Vector2 vector = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
			vector += DynamicDragOffset;
			vector = vector.Unscale();
			MapAnchor = GameManager.MapCameraMovement.Camera.ScreenToWorldPoint(new Vector3(vector.x, vector.y, 0f - GameManager.MapCameraMovement.Camera.transform.position.z));
			MapAnchor = new Vector3(Math.Max(MapCameraMovement.MinBounds.x, Math.Min(MapCameraMovement.MaxBounds.x, MapAnchor.x)), Math.Max(MapCameraMovement.MinBounds.y, Math.Min(MapCameraMovement.MaxBounds.y, MapAnchor.y)), MapAnchor.z);
			DynamicDragOffset = Vector2.zero;
		}
	}

	public void Choice_Selected(DecisionView.ChoiceView choiceView)
	{
		FragmentedUpdatePanelController.Choice_Selected(choiceView);
	}

	public void Choice_MousedOver(DecisionView.ChoiceView choiceView)
	{
		FragmentedUpdatePanelController.Choice_MousedOver(choiceView);
	}

	/// <summary>
	/// Raises OKButtonClicked only when a handler is attached.
	/// </summary>
	void IUpdatePanelController.OkButton_Clicked()
	{
		if (this.OKButtonClicked != null)
		{
			this.OKButtonClicked();
		}
	}

	/// <summary>
	/// Hands the stored update and decision back to the owning panel controller.
	/// </summary>
	void IUpdatePanelController.DetailsButton_Clicked()
	{
		FragmentedUpdatePanelController.Unbubble(VisibleUpdate, Decision);
	}

	/// <summary>
	/// Clamps the offset to [-(screenWidth - 800), 0]. On a 1920-wide screen that is [-1120, 0], so
	/// the box's left edge ranges from 400 to 1520. The box's top is fixed 323 above the midpoint
	/// of the screen height minus a 120 band. With height 1080: centre 600, top 923, and the bottom
	/// is 923 - PanelHeight, lowered a further 170 in summary-only mode.
	/// </summary>
	private void SetLockedPosition()
	{
		LockedDragOffset = Math.Max(-1f * (MainManager.UIScaleManager.ScaledScreenWidth - Width - Width), Math.Min(0f, LockedDragOffset));
		float centreY = (MainManager.UIScaleManager.ScaledScreenHeight - 120f) / 2f + 120f;
		float boxTop = centreY + 323f;
		float boxBottom = boxTop - PanelHeight;
		if (IsShowingOnlySummary)
		{
			boxBottom -= TruncatedSceneImageHeight;
		}
		UIFactory.SetPositionInFixedParent(gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - Width + LockedDragOffset, boxBottom, Width, PanelHeight));
	}

	/// <summary>
	/// Debug mode shows the explanation icon for every update. Otherwise it shows only for the
	/// update the UpdatePanelsManager currently holds, and only if that update has a shown
	/// explanation.
	/// </summary>
	private bool HasShownExplanation(VisibleUpdate update)
	{
		if (!GameManager.Game.Debug.IsDebugMode)
		{
			if (GameManager.UpdatePanelsManager.CurrentUpdate == update)
			{
				return update.HasShownExplanation;
			}
			return false;
		}
		return true;
	}
}
