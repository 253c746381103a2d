/*
 * Hosts an entity's detail sub-panels behind a row of icon tabs, with an optional extra tab and a
 * separate Actions button. Set lays out the area and keeps only the factories whose IsValid
 * accepts the entity. It places factory i at button i, or at button i + 1 once i is at or past
 * ExtraTabIndex; the Actions tab uses index -1. LastSelectedTab records the choice by name
 * ("ExtraTab", "Actions" or a factory ButtonName), so the next Set reselects it for a new entity.
 * InitializeTabbedSubPanelsController must run before Set because layout and tab switching read
 * GameManager.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using System.Linq;

internal class TabbedSubPanelsController : ExtendedBehaviour
{
	/// <summary> Use this to track the inner panel if we ever want to restore it </summary>
	public string LastSelectedTab { get; private set; }

	public interface IInternalSubPanel
	{
		void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea);
		void SetEntity(EntityView entity);
	}

	private GameManager GameManager;

	/// <summary>
	/// Margin.x insets the first tab button from the left. Margin.z insets the Actions button from
	/// the right and is also subtracted from the height together with the tab row.
	/// </summary>
	private static readonly Vector4 Margin = new Vector4(10, 0, 10, 10);
	private static readonly Vector2 InnerSpacing = new Vector2(4, 10);
	private static readonly Vector2 TabHeaderSize = new Vector2(32, 32);
	private static readonly Vector2 ActionsButtonSize = new Vector2(80, 32);

	public static readonly Vector4 ContentMargin = new Vector4(12, 0, 6, 10);
	public static readonly float ContainerWidth = 380;
	/// <summary>
	/// This relies on ContentMargin and ContainerWidth being declared above it, because static
	/// readonly fields initialize in textual order. It evaluates to 380 - 12 - 6 = 362.
	/// </summary>
	public static readonly float ContentWidth = ContainerWidth - ContentMargin.x - ContentMargin.z;

	private Vector2 Size;
	private Rect BackgroundRect;

	private EntityView Entity;
	
	private TooltipController TooltipController;
	private Func<GameObject, PooledBehaviour> GetExtraTabController;
	private PooledBehaviour ExtraTabController;

	private List<EntitySubPanelFactory> SubPanelFactoryList;
	private List<IconStyledButtonController> ButtonList = new List<IconStyledButtonController>();
	private TextStyledButtonController ActionsButton;
	private Image Seperator;
	private Image SelectionIndicator;
	private GameObject SubPanelContainer;
	private ExtendedBehaviour SubPanelController;
	private ScrollViewController ScrollView;
	private int ExtraTabIndex;
	private ContextualActionsTabController ActionsTabController;

	protected void Awake()
	{
		name = "Tabbed Sub Panels";

		if (gameObject.GetComponent<RectTransform>() == null)
			gameObject.AddComponent<RectTransform>();

		TooltipController = gameObject.GetAddComponent<TooltipController>();

		Seperator = UIFactory.CreateWithComponent<Image>("Seperator", this.gameObject).SetConcise(ColorLibrary.UIHighlightedDarker.ToColor());
		SelectionIndicator = UIFactory.CreateWithComponent<Image>("Indicator", gameObject).SetConcise(ColorLibrary.UIHighlightedDarker.ToColor());
		SelectionIndicator.gameObject.SetActive(false);

		ActionsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		ActionsButton.Text = Parameters.GetString("ActionsSubPanel.Button");
		ActionsButton.HighlightColor = ColorLibrary.ButtonHighlightSecondary.ToColor();
		ActionsButton.Clicked += ActionsButton_Clicked;

		SubPanelContainer = UIFactory.CreateEmpty("Sub Panel Container", this.gameObject);

		ScrollView = ScrollViewController.Create(this.gameObject);
		ScrollView.SetBackgroundColor(ColorLibrary.WindowBackgroundDarkerTint.ToColor());
		ScrollView.SetBorderColor(new Color(0, 0, 0, 0));

		var scrollBarColors = new ColorBlock
		{
			normalColor			= ColorLibrary.UIHighlightedDarker.ToColor(),
			highlightedColor	= ColorLibrary.UIHighlightedDarker.ToColor(),
			pressedColor		= ColorLibrary.UIHighlightedDarker.ToColor().Darken(0.5f),
			disabledColor 		= ColorLibrary.Disabled.ToColor(),
			colorMultiplier		= 1.0f
		};
		ScrollView.SetScrollBarColors(scrollBarColors, new Color(0, 0, 0, 1));

		// Sub-panels are parented to SubPanelContainer, so the scroll view scrolls whichever panel
		// is currently shown.
		ScrollView.SetContents(SubPanelContainer);
	}

	public void InitializeTabbedSubPanelsController(GameManager gameManager, bool hasActionsTab = true)
	{
		GameManager = gameManager;
		TooltipController.InitializeTooltipController(GameManager);

		// The Actions button stays disabled until the tutorial unlocks the actions tab, and that
		// check is made only here.
		ActionsButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ActionsTab);

		// With no remembered tab, the next Set opens button 0.
		LastSelectedTab = null;

		if (!hasActionsTab)
			ActionsButton.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		Debug.Log("Destroying TabbedSubPanelsController");
	}

	/// <summary>
	/// The extra and actions controllers outlive tab switches, so they are returned to the global
	/// pool here. SubPanelController is dropped only when it points at one of them.
	/// </summary>
	public void Clear()
	{
		if (ExtraTabController != null)
		{
			MainManager.GlobalObjectPool.Release(ExtraTabController);

			if (SubPanelController == ExtraTabController)
				SubPanelController = null;

			ExtraTabController = null;
		}

		if (ActionsTabController != null)
		{
			MainManager.GlobalObjectPool.Release(ActionsTabController);

			if (SubPanelController == ActionsTabController)
				SubPanelController = null;

			ActionsTabController = null;
		}

		GameManager = null;

		Entity = null;
	}

	public void Set(Vector2 size, EntityView entity, Func<GameObject, PooledBehaviour> getExtraTabController = null, string extraTabIcon = null, string extraTabTooltipTextKey = null, int extraTabIndex = 0, bool isFirstTabSet = false)
	{
		this.Size = size;
		Entity = entity;

		GetExtraTabController = getExtraTabController;
		ExtraTabIndex = extraTabIndex;

		// The content area takes the full width and whatever height is left after the bottom
		// margin, the tab row and the gap. For example, a 400 by 500 size gives a 400 by 448
		// background, with the separator at y 448 and the tab row at y 458.
		BackgroundRect = new Rect(0, 0, size.x, size.y - Margin.z - TabHeaderSize.y - InnerSpacing.y);
		this.ScrollView.gameObject.SetPositionInFixedParent(this.BackgroundRect);

		var actionsButtonRect = new Rect(size.x - Margin.z - ActionsButtonSize.x, this.BackgroundRect.yMax + InnerSpacing.y, ActionsButtonSize.x, ActionsButtonSize.y);
		this.ActionsButton.gameObject.SetPositionInFixedParent(actionsButtonRect);

		var seperatorRect = new Rect(0, this.BackgroundRect.yMax, size.x, 3);
		this.Seperator.gameObject.SetPositionInFixedParent(seperatorRect);

		// Only factories valid for this entity become tabs, kept in the UIManager's order, and the
		// list is rebuilt on every Set.
		SubPanelFactoryList = GameManager.Game.UIManager.OrderedSubPanelFactoryList.Where(f => f.IsValid(Entity)).ToList();
		
		// Buttons left from a previous entity are hidden first; AddButton reactivates only the
		// ones needed now.
		for (int i = 0; i < ButtonList.Count; i++)
			ButtonList[i].gameObject.SetActive(false);

		int selectedIndex = 0;

		if (GetExtraTabController == null)
		{
			// With no extra tab, int.MaxValue keeps every factory index below ExtraTabIndex, so no
			// button is shifted.
			ExtraTabIndex = int.MaxValue;
		}

		for (int i = 0; i < SubPanelFactoryList.Count; i++)
		{
			// Worked example: factories A, B and C with ExtraTabIndex 1 give the buttons A=0,
			// extra=1, B=2 and C=3. The extra button is added only when ExtraTabIndex is below the
			// factory count.
			if (i == ExtraTabIndex)
			{
				AddButton(i, string.IsNullOrEmpty(extraTabIcon) ? "icon_investigator" : extraTabIcon, extraTabTooltipTextKey);

				if (this.LastSelectedTab == "ExtraTab")
					selectedIndex = i;

				AddButton(i + 1, SubPanelFactoryList[i].ButtonIcon, SubPanelFactoryList[i].TooltipTextKey);

				if (SubPanelFactoryList[i].ButtonName == this.LastSelectedTab)
					selectedIndex = i + 1;
			}
			else
			{
				int buttonIndex = i + ((i < ExtraTabIndex) ? 0 : 1);

				AddButton(buttonIndex, SubPanelFactoryList[i].ButtonIcon, SubPanelFactoryList[i].TooltipTextKey);

				if (SubPanelFactoryList[i].ButtonName == this.LastSelectedTab)
					selectedIndex = buttonIndex;
			}
		}

		// Actions overrides any matching tab, and -1 makes SetTab show the Actions panel.
		if (this.LastSelectedTab == "Actions")
			selectedIndex = -1;

		SetTab(selectedIndex, isFirstTabSet);
	}

	public void SetTab(Type subPanelType)
	{
		// Does nothing when no valid factory has this panel type; otherwise it records the
		// factory's name so later Set calls restore that tab.
		var factory = SubPanelFactoryList.FirstOrDefault(f => f.PanelType == subPanelType);
		if (factory != null)
		{
			int index = SubPanelFactoryList.IndexOf(factory);
			this.LastSelectedTab = SubPanelFactoryList[index].ButtonName;

			int buttonIndex = index + ((index < ExtraTabIndex) ? 0 : 1);

			SetTab(buttonIndex);
		}
	}

	public void SetTab(string buttonName)
	{
		// "ExtraTab" goes straight to ExtraTabIndex. Any other name is looked up among the current
		// valid factories and is ignored if it is not found.
		if (buttonName == "ExtraTab")
		{
			this.LastSelectedTab = "ExtraTab";
			SetTab(ExtraTabIndex);
		}
		else
		{
			var factory = SubPanelFactoryList.FirstOrDefault(f => f.ButtonName == buttonName);
			if (factory != null)
			{
				int index = SubPanelFactoryList.IndexOf(factory);
				this.LastSelectedTab = SubPanelFactoryList[index].ButtonName;

				int buttonIndex = index + ((index < ExtraTabIndex) ? 0 : 1);

				SetTab(buttonIndex);
			}
		}
	}

	public void SetActionsTab()
	{
		this.LastSelectedTab = "Actions";
		SetTab(-1);
	}

	private IconStyledButtonController AddButton(int index, string icon, string tooltipKey)
	{
		// Buttons are created on demand and never removed, so index may lie past the end of the
		// list. Each new button is hooked to TabButton_Clicked once, when it is created.
		while (ButtonList.Count <= index)
		{
			ButtonList.Add(UIFactory.CreateWithComponent<IconStyledButtonController>("Button", this.gameObject));
			ButtonList[ButtonList.Count - 1].Clicked += TabButton_Clicked;
		}

		var controller = ButtonList[index];
		controller.gameObject.SetActive(true);

		controller.HighlightType = StyledButtonControllerBase.HighlightTypes.BottomOnly;

		controller.Icon.sprite = MainManager.ResourceManager.GetImage(icon);

		// Tabs run left to right in 36-pixel steps from Margin.x; for example, index 2 sits at x =
		// 10 + 36 * 2 = 82, on the row below the content area.
		var rect = new Rect(Margin.x + (TabHeaderSize.x + InnerSpacing.x) * index, BackgroundRect.yMax + InnerSpacing.y, TabHeaderSize.x, TabHeaderSize.y);
		controller.gameObject.SetPositionInFixedParent(rect);

		if (!string.IsNullOrEmpty(tooltipKey))
			TooltipController.SetTooltipText(controller.gameObject, GameManager.Game.GetTextSimple(tooltipKey, Entity), false);
		else
			TooltipController.ClearTooltip(controller.gameObject);

		return controller;
	}

	private void UpdateIndicator(int selectedIndex)
	{
		if (LastSelectedTab == "Actions")
		{
			// The indicator fills the 10-pixel gap between the content area and the buttons, under
			// either the Actions button or the selected tab.
			var indicatorRect = new Rect(Size.x - Margin.z - ActionsButtonSize.x, this.BackgroundRect.yMax, ActionsButtonSize.x, InnerSpacing.y);
			this.SelectionIndicator.gameObject.SetActive(true);
			this.SelectionIndicator.gameObject.SetPositionInFixedParent(indicatorRect);
		}
		else if (selectedIndex != -1)
		{
			var indicatorRect = new Rect(Margin.x + (TabHeaderSize.x + InnerSpacing.x) * selectedIndex, this.BackgroundRect.yMax, TabHeaderSize.x, InnerSpacing.y);
			this.SelectionIndicator.gameObject.SetActive(true);
			this.SelectionIndicator.gameObject.SetPositionInFixedParent(indicatorRect);
		}
		else
		{
			this.SelectionIndicator.gameObject.SetActive(false);
		}
	}

	private void TabButton_Clicked(object sender, PointerEventData eventData)
	{
		for (int i = 0; i < ButtonList.Count; i++)
		{
			if (ButtonList[i] == sender)
			{
				if (i == ExtraTabIndex && GetExtraTabController != null)
				{
					this.LastSelectedTab = "ExtraTab";
				}
				else
				{
					// Buttons at or past ExtraTabIndex map back to factory i - 1, which undoes the
					// shift applied in Set.
					this.LastSelectedTab = SubPanelFactoryList[i + ((i >= ExtraTabIndex) ? -1 : 0)].ButtonName;
				}

				SetTab(i);
			}
		}
	}

	private void ActionsButton_Clicked(object sender, PointerEventData eventData)
	{
		SetActionsTab();
	}

	private void SetTab(int selectedIndex, bool isFirstTabSet = false)
	{
		// Nothing is switched unless Game.IsStatic is set, even though callers may already have
		// updated LastSelectedTab.
		if (GameManager.Game.IsStatic)
		{
			if (SubPanelController != null)
			{
				// The extra and actions panels are only hidden and kept for reuse, while factory
				// panels are handed back to the PanelManager.
				if (SubPanelController == ExtraTabController)
					SubPanelController.gameObject.SetActive(false);
				else if (SubPanelController == ActionsTabController)
				{
					ActionsTabController.gameObject.SetActive(false);
				}
				else
					GameManager.PanelManager.ReleaseOrDestroy(SubPanelController);
			}

			// The panel's height is Size.y minus 10, 32, 10 and the 10-pixel bottom content
			// margin, so 500 gives 438; its width is 362.
			var drawArea = new Vector2(ContentWidth, Size.y - Margin.z - TabHeaderSize.y - InnerSpacing.y - ContentMargin.y - ContentMargin.w);

			if (selectedIndex == ExtraTabIndex)
			{
				// The extra panel is created and initialized once until Clear runs; later visits
				// only reactivate it and pass in the current entity.
				if (ExtraTabController == null)
				{
					ExtraTabController = GetExtraTabController(SubPanelContainer);
					(ExtraTabController as IInternalSubPanel).InitializeInternalPanel(GameManager, Entity, drawArea);
				}

				ExtraTabController.gameObject.SetActive(true);
				(ExtraTabController as IInternalSubPanel).SetEntity(Entity);

				SubPanelController = ExtraTabController;
			}
			else if (selectedIndex == -1)
			{
				if (ActionsTabController == null)
				{
					ActionsTabController = MainManager.GlobalObjectPool.Get<ContextualActionsTabController>(SubPanelContainer);
					ActionsTabController.InitializeInternalPanel(GameManager, Entity, drawArea);
				}

				ActionsTabController.gameObject.SetActive(true);
				ActionsTabController.SetEntity(Entity);

				SubPanelController = ActionsTabController;
			}
			else
			{
				// With ExtraTabIndex 1, button 3 picks factory 2.
				var factory = SubPanelFactoryList[selectedIndex + ((selectedIndex >= ExtraTabIndex) ? -1 : 0)];

				try
				{
					var subPanelController = GameManager.PanelManager.SubPanelByFactoryPool.Get(new ValueTuple<EntitySubPanelFactory, UISize>(factory, drawArea.ToUISize()));
					
					subPanelController.SetEntity(Entity);
					(subPanelController.gameObject).SetParent(SubPanelContainer);

					SubPanelController = subPanelController;
				}
				catch (Exception e)
				{
					// The failure is wrapped with the factory's tooltip key so the failing tab can
					// be identified.
					throw new Exception("Exception when fetching an external sub panel controller (" + factory.TooltipTextKey + ")", e);
				}
			}

			var subPanelRectTransform = SubPanelController.gameObject.GetComponent<RectTransform>();

			// The layout is rebuilt immediately so that the panel's rect height is current before
			// the container is sized from it.
			LayoutRebuilder.ForceRebuildLayoutImmediate(subPanelRectTransform);

			var subPanelRect = subPanelRectTransform.rect;

			// The container is sized to the panel height plus the 0 top and 10 bottom content
			// margins, which sets the scroll range; the view is then reset to its top-left.
			UIFactory.SetSize(this.SubPanelContainer.gameObject, new Vector2(ContainerWidth, subPanelRect.height + ContentMargin.y + ContentMargin.w));
			this.SubPanelController.gameObject.SetPositionInFixedParent(new Rect(ContentMargin.x, ContentMargin.y, ContentWidth, subPanelRect.height));
			this.ScrollView.SetPositionTopLeft();

			this.UpdateIndicator(selectedIndex);

			// The tutorial tabs event is skipped when the caller marks this as the first tab set,
			// so only later switches trigger it.
			if (!isFirstTabSet)
			{
				GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.GenericTabsState);
			}
		}
	}
}
