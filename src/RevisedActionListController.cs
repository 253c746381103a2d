/*
 * Builds and shows a drillable list of character actions inside a list view. Refresh turns the
 * available actions into a tree of ActionTreeNode: with no focus entity it nests actions under
 * group nodes taken from each action's Hierarchy and collapses single-child chains; with a focus
 * entity it builds one flat level, sorted by category and then title, with a header node before
 * each category. ShowNode picks the level to display and reloads the ListViewController, which
 * calls back through the IListViewController members to fill pooled GroupNameItem or
 * ActionListItem cells. Buttons in those cells route back to ActionNodeClicked, which either
 * drills into a group or performs the action and raises ActionSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class RevisedActionListController : ExtendedBehaviour, IListViewController {

	// <shared variables> -----------------------

	private static readonly ILog Log = LogManager.GetLogger(typeof(RevisedActionListController));

	/// <summary>
	/// Row height shared with both cell classes; the layout rectangles inside the cells are
	/// computed from it.
	/// </summary>
	public const float CellHeight = 44f;

	/// <summary>
	/// Gap below each row, added to the row height in both GetCellSize and ListHeight so the two
	/// agree.
	/// </summary>
	public const float CellSpacing = 8f;

	// </shared variables> ----------------------

	public float ListHeight { get {
		// Height of the level being shown; for example, 5 rows give 5 * (44 + 8) = 260. It is zero
		// until ShowNode has run once.
		return CurrentActionList == null
			? 0f
			: CurrentActionList.Count * (CellHeight + CellSpacing);
	} }

	// <internal classes and variables> ---------

	private class ActionTreeNode {

		/// <summary>
		/// Followed by DrillUp; null for nodes at the root level.
		/// </summary>
		public ActionTreeNode Parent;

		public string GroupName;

		/// <summary>
		/// A node with a null Action is a group row; otherwise it is an action row.
		/// </summary>
		public CharacterActionView Action;

		public List<ActionTreeNode> ChildList;

		/// <summary>
		/// Set only on action rows in the focused list; the cells shift their background 16 units
		/// right when it is set.
		/// </summary>
		public bool Indent;

		/// <summary>
		/// Always false for group rows, so the sort in ShowNode never moves groups below disabled
		/// actions.
		/// </summary>
		public bool IsDisabled { get {
			return Action != null && (!Action.IsValid || !Action.CanPayCost);
		} }
	}

	// </internal classes and variables> --------

	// <dependencies> ---------------------------

	private GameManager GameManager;

	/// <summary>
	/// Null means the all-actions panel; otherwise the list is contextual to this entity. This
	/// choice decides the tree shape, whether ShowNode sorts, and which cell types are used.
	/// </summary>
	private EntityView Focus;

	/// <summary>
	/// Width comes from initialization and height is CellHeight; spacing is not included here.
	/// </summary>
	private Vector2 CellSize;

	public event Action ActionSelected;

	// </dependencies> --------------------------

	private List<string> CardinalOrdering = new List<string> {
		Parameters.GetString("ActionCategory.Negotiate"),
		Parameters.GetString("ActionCategory.AssignTask"),
		Parameters.GetString("ActionCategory.Military"),
		Parameters.GetString("ActionCategory.Political"),
		Parameters.GetString("ActionCategory.Subject")
	};

	/// <summary>
	/// Reused across refreshes and cleared at the start of each Refresh.
	/// </summary>
	private List<ActionTreeNode> RootActionList = new List<ActionTreeNode>();

	/// <summary>
	/// Points either at RootActionList or at a node's ChildList rather than at a copy, so the sort
	/// in ShowNode reorders the tree in place.
	/// </summary>
	private List<ActionTreeNode> CurrentActionList;

	private ActionTreeNode CurrentNode;

	private ListViewController ActionListView;

	// -----------------------------------------------------------------

	// <init>

	private void Awake() {
		// The list view takes this controller as its data source before any data exists; the
		// callbacks need CurrentActionList to have been set by ShowNode.
		ActionListView = ListViewController.Create(gameObject);
		UIFactory.SetCustomStretch(ActionListView.gameObject);
		ActionListView.InitializeListViewController(this);
	}

	/// <summary>
	/// Must be called before Refresh can work, because Refresh reads GameManager and Focus.
	/// </summary>
	public void InitializeRevisedActionListController(GameManager gameManager, EntityView focus, float cellWidth) {
		this.GameManager = gameManager;
		this.Focus = focus;
		CellSize = new Vector2(cellWidth, CellHeight);

		Refresh();
	}

	public void Refresh() {
		Log.Debug("Refreshing action list");

		// first, build a tree representation of the action categories.
		RootActionList.Clear();
		// When acting is disabled, the root list stays empty and ShowNode displays no rows.
		if (GameManager.ActionManager.IsActingEnabled) {
			if (Focus == null) {
				// Each action is filed under a chain of group nodes from its Hierarchy. For
				// example, ["A","B"] finds or creates group A at the root and group B under A,
				// then adds the action under B. A null Hierarchy puts the action at the root.
				foreach (CharacterActionView actionView in GameManager.Game.GalaxyView.GetActions(null)) {
					ActionTreeNode parentNode = null;
					var searchList = RootActionList;

					if (actionView.Hierarchy != null) {
						for (var i = 0; i < actionView.Hierarchy.Length; i++) {
							// Groups are matched by name only within the current level, so the
							// same name at different depths yields separate nodes.
							var groupNode = searchList.FirstOrDefault(a => a.GroupName == actionView.Hierarchy[i]);
							if (groupNode == null) {
								groupNode = new ActionTreeNode {
									Parent = parentNode,
									GroupName = actionView.Hierarchy[i],
									ChildList = new List<ActionTreeNode>()
								};
								searchList.Add(groupNode);
							}

							parentNode = groupNode;
							searchList = groupNode.ChildList;
						}
					}

					searchList.Add(new ActionTreeNode {
						Parent = parentNode,
						Action = actionView,
						ChildList = new List<ActionTreeNode>()
					});
				}

				// flatten the action tree by trimming one child nodes
				foreach (var actionNode in RootActionList) {
					// Trimming is done per root node; the root list itself is never collapsed.
					Trim(actionNode);
				}

			} else {
				// The pooled list is returned when the using block ends.
				using (PooledList<CharacterActionView> actionList =
					GameManager.Game.GalaxyView.GetActions(Focus).ToPooledList()) {
					// Actions in the same category sort by title. Two non-empty categories sort by
					// their position in CardinalOrdering; a category not in that list gets index
					// -1 and so comes before the listed ones. Otherwise the action with the null
					// or empty category sorts first.
					actionList.QuickSort((a1, a2) => {
						var c1 = a1.GetCategory(Focus);
						var c2 = a2.GetCategory(Focus);

						if (c1 == c2) {
							var title1 = a1.GetTitle(Focus).ToString();
							var title2 = a2.GetTitle(Focus).ToString();
							return Comparer<string>.Default.Compare(title1, title2);
						}
						if (!string.IsNullOrEmpty(c1) && !string.IsNullOrEmpty(c2)) {
							return CardinalOrdering.IndexOf(c1) - CardinalOrdering.IndexOf(c2);
						}
						return string.IsNullOrEmpty(c1) 
							? -1 
							: 1;
					});

					// Because this starts empty, actions with an empty-string category at the
					// front of the sorted list get no header row.
					var lastCategory = string.Empty;
					for (int i = 0; i < actionList.Count; i++) {
						// Since the list is sorted by category, each category gets exactly one
						// header. For example, categories [Negotiate, Negotiate, Military] give
						// Header Negotiate, a, b, Header Military, c.
						if (actionList[i].GetCategory(Focus) != lastCategory) {
							RootActionList.Add(new ActionTreeNode {
								Parent = null,
								GroupName = actionList[i].GetCategory(Focus),
								ChildList = new List<ActionTreeNode>()
							});
							lastCategory = actionList[i].GetCategory(Focus);
							// Every node here has a null Parent and an empty child list, so the
							// focused view is a single flat level.
							RootActionList.Add(new ActionTreeNode {
								Parent = null,
								Action = actionList[i],
								Indent = true,
								ChildList = new List<ActionTreeNode>()
							});
						} else {
							RootActionList.Add(new ActionTreeNode {
								Parent = null,
								Action = actionList[i],
								Indent = true,
								ChildList = new List<ActionTreeNode>()
							});
						}
					}
				}
			}
		}

		// Arrived at the root level
		ShowNode(null);
		Log.Debug("Action list refreshed");
	}

	/// <summary>
	/// While a node has exactly one child, it absorbs that child's name, action and children. For
	/// example, group A holding only group B with actions x and y becomes a node named B with
	/// children x and y. If the only child is an action, the node becomes that action row.
	/// </summary>
	private void Trim(ActionTreeNode node) {
		while (node.ChildList.Count == 1) {
			node.GroupName = node.ChildList[0].GroupName;
			node.Action = node.ChildList[0].Action;
			node.ChildList = node.ChildList[0].ChildList;
			foreach (var grandchild in node.ChildList) {
				// Grandchildren are re-parented so that DrillUp from them returns to the surviving
				// node and not to the absorbed one.
				grandchild.Parent = node;
			}
		}

		foreach (var child in node.ChildList) {
			// Recursion happens after the collapse, so it descends into the final children.
			Trim(child);
		}
	}

	// </init>

	// -----------------------------------------------------------------

	// <class events>

	private void ShowNode(ActionTreeNode node) {
		// A null node means the root level.
		CurrentNode = node;
		if (CurrentNode == null) {
			CurrentActionList = RootActionList;
		} else {
			CurrentActionList = CurrentNode.ChildList;
		}

		// on the All Actions panel, force disabled actions to the bottom of the lowest level nodes
		if (Focus == null) {
			// Only on the all-actions panel: enabled rows come before disabled ones, then groups
			// before actions, then by group name or title.
			CurrentActionList.Sort((a1, a2) => {
				if (a1.IsDisabled && !a2.IsDisabled) {
					return 1;
				}
				if (!a1.IsDisabled && a2.IsDisabled) {
					return -1;
				}
				if (a1.Action == null && a2.Action != null) {
					return -1;
				}
				if (a1.Action != null && a2.Action == null) {
					return 1;
				}
				return string.Compare(a1.Action == null ? a1.GroupName : a1.Action.Title.ToString(),
					a2.Action == null ? a2.GroupName : a2.Action.Title.ToString());
			});
		}

		// The reload pulls the rows back through GetNumItems, GetCellType, CreateCell and
		// UpdateCell.
		ActionListView.ReloadData();
		ActionListView.ScrollToTop();
	}

	/// <summary>
	/// skipConfirmation is not read in this method.
	/// </summary>
	private void ActionNodeClicked(ActionTreeNode node, bool skipConfirmation) {
		MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
		// A group row drills one level down instead of acting.
		if (node.Action == null) {
			ShowNode(node);
		} else if (GameManager.Game.IsStatic && node.Action.IsValid && node.Action.CanPayCost) {
			if (Focus == null) {
				// Separate counters and tutorial steps are kept for the all-actions panel and the
				// contextual control.
				GameManager.ActionManager.IncrementNumActionsTriggeredFromAllActionsPanel();
				GameManager.Game.TutorialStateManager.Increment(TutorialCounter.PerformedAnActionOnTheAllActionsPanel);
			} else {
				GameManager.ActionManager.IncrementNumActionsTriggeredFromContextualActionsControl();
				GameManager.Game.TutorialStateManager.Increment(TutorialCounter.PerformedAnActionOnTheContextualActionsControl);
			}

			GameManager.ActionManager.DoAction(node.Action);

			if (ActionSelected != null) {
				ActionSelected();
			}
		}
	}

	// </class events>

	// -----------------------------------------------------------------

	// <ListViewController>

	public bool IsRootLevel() {
		return CurrentNode == null;
	}

	/// <summary>
	/// Does nothing at the root; a null Parent returns to the root level.
	/// </summary>
	public void DrillUp() {
		if (CurrentNode != null) {
			ShowNode(CurrentNode.Parent);
		}
	}

	/// <summary>
	/// cellType comes from GetCellType; any value other than "Default" gets a header cell.
	/// </summary>
	public ExtendedBehaviour CreateCell(string cellType) {
		if (cellType == "Default") {
			return MainManager.GlobalObjectPool.Get<ActionListItem>();
		}

		return MainManager.GlobalObjectPool.Get<GroupNameItem>();
	}

	public void DestroyCell(ExtendedBehaviour cell) {
		// Cells come from the same global pool in CreateCell, so the cast matches.
		MainManager.GlobalObjectPool.Release((cell as PooledBehaviour));
	}

	public Vector2 GetCellSize() {
		// Adds the spacing to the height, giving 44 + 8 = 52 per row, which matches ListHeight.
		return new Vector2(CellSize.x, CellSize.y + CellSpacing);
	}

	public string GetCellType(int index) {
		// On the all-actions panel, group rows also use ActionListItem, which shows a drill
		// button. Header cells appear only in the focused list.
		if (Focus == null || CurrentActionList[index].Action != null) {
			return "Default";
		}

		return "GroupName";
	}

	public int GetNumItems() {
		return CurrentActionList.Count;
	}

	public void UpdateCell(int index, ExtendedBehaviour cell) {
		// This must test the same condition as GetCellType, or the cast would get the wrong cell
		// class.
		if (Focus == null || CurrentActionList[index].Action != null) {
			(cell as ActionListItem).InitializeActionListItem(GameManager, this, CurrentActionList[index], CellSize);
		} else {
			(cell as GroupNameItem).InitializeGroupNameItem(GameManager, this, CurrentActionList[index], CellSize);
		}
	}

	// </ListViewController>

	// -----------------------------------------------------------------

	// <GroupNameItem>

	private class GroupNameItem : PooledBehaviour {

		// <internal classes and variables> ---------

		private Image Background;

		private TextRenderer SummaryText;

		// </internal classes and variables> --------

		// <dependencies> ---------------------------

		private ActionTreeNode ActionNode;

		// </dependencies> --------------------------

		private void Awake() {
			// Awake builds the child objects once per pooled instance, and each reuse only
			// repositions and refills them through InitializeGroupNameItem.
			name = "Header Item";

			if (gameObject.GetComponent<RectTransform>() == null) {
				gameObject.AddComponent<RectTransform>();
			}

			// The 100 width is a starting size; the children are placed by explicit rectangles
			// later.
			UIFactory.SetSize(gameObject, 100f, CellHeight);

			Background = UIFactory.CreateWithComponent<Image>("Background", gameObject);
			Background.color = ColorLibrary.TextboxStrong.ToColor();
			Background.raycastTarget = false;

			SummaryText = TextRenderer.CreateWithinContainer(gameObject);
			SummaryText.margin = new Vector4(6f, 4f, 6f, 4f);
		}

		// </init>

		// -----------------------------------------------------------------

		// <class events>

		public void InitializeGroupNameItem(GameManager gameManager, RevisedActionListController actionListController, ActionTreeNode actionNode, Vector2 cellSize) {
			this.ActionNode = actionNode;

			var backRect = SetBackground(cellSize);
			SetSummary(gameManager, ActionNode, backRect);
		}

		// </class events>

		// -----------------------------------------------------------------

		// <display methods>

		private Rect SetBackground(Vector2 cellSize) {
			// An indent of 16 shifts the background right and shrinks its width by the same
			// amount, so the right edge stays at cellSize.x.
			var backRect = new Rect(ActionNode.Indent ? 16 : 0, 0, cellSize.x - (ActionNode.Indent ? 16 : 0), CellHeight);

			UIFactory.SetPositionInFixedParent(Background.gameObject, backRect);
			Background.color = ColorLibrary.TextboxStrong.ToColor();

			return backRect;
		}

		private void SetSummary(GameManager gameManager, ActionTreeNode actionNode, Rect backRect) {
			var summaryRect = backRect;
			UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, summaryRect);

			// A null group name shows as empty text.
			var text = LazyText.Get((actionNode.GroupName ?? string.Empty).ToUpper());

			SummaryText.InitializeTextRenderer(
				gameManager,
				TextType.Toolbar,
				TextAlignmentOptions.Left,
				text,
				TextLinkMode.Active,
				ColorLibrary.Header.ToColor());
		}

		// </display methods>

		// -----------------------------------------------------------------

		// <object pool>

		public override void OnPoolRelease() {
			// Drops the node reference so a pooled cell holds no stale tree data.
			this.ActionNode = null;
		}

		// </object pool>
	}

	// </GroupNameItem>

	// -----------------------------------------------------------------

	// <ActionListItem>

	private class ActionListItem : PooledBehaviour {

		// <internal classes and variables> ---------

		private static readonly Vector2 Spacing = new Vector2(2f, 2f);

		private static readonly Vector2 CostTextSize = new Vector2(64f, 26f);

		/// <summary>
		/// The outcomes box fills the column above the cost text: 64 wide and 44 - 26 - 2 = 16
		/// tall.
		/// </summary>
		private static readonly Vector2 OutcomesSize = new Vector2(CostTextSize.x, CellHeight - CostTextSize.y - Spacing.y);

		private static readonly Vector2 ButtonSize = new Vector2(48f, 44f);

		public const float TextHeight = 44f;

		/// <summary>
		/// Hides the outer CellHeight inside this class; the two values are the same.
		/// </summary>
		public const float CellHeight = 44f;

		private Image Background;

		private TextRenderer SummaryText;

		private SimpleOutcomeControl SimpleOutcomeControl;

		private TextRenderer CostText;

		private TextStyledButtonController DoButton;

		private IconStyledButtonController DrillButton;

		private TooltipController TooltipController;
		// </internal classes and variables> --------

		// <dependencies> ---------------------------

		private GameManager GameManager;

		private RevisedActionListController ActionListController;

		private ActionTreeNode ActionNode;

		// </dependencies> --------------------------

		// <init>

		private void Awake() {
			name = "Action List Item";

			if (gameObject.GetComponent<RectTransform>() == null) {
				gameObject.AddComponent<RectTransform>();
			}

			UIFactory.SetSize(gameObject, 100f, TextHeight);

			Background = UIFactory.CreateWithComponent<Image>("Background", gameObject);
			Background.color = ColorLibrary.Textbox.ToColor();
			Background.raycastTarget = false;

			SummaryText = TextRenderer.CreateWithinContainer(gameObject);
			SummaryText.margin = new Vector4(6f, 4f, 6f, 4f);
			// Clicking the title text opens a help topic, separate from the two buttons.
			SummaryText.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += ActionListItem_PointerClicked;

			SimpleOutcomeControl = UIFactory.CreateWithComponent<SimpleOutcomeControl>(gameObject);

			CostText = TextRenderer.CreateWithinContainer(gameObject);
			CostText.margin = new Vector4(4f, 3f, 4f, 3f);

			DoButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
			DoButton.HighlightType = StyledButtonControllerBase.HighlightTypes.TopAndBottom;
			DoButton.Text = Parameters.GetString("Action.ActButton");
			DoButton.Clicked += DoButton_Clicked;

			DrillButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
			DrillButton.HighlightType = StyledButtonControllerBase.HighlightTypes.TopAndBottom;
			DrillButton.Icon.sprite = MainManager.ResourceManager.GetImage("righttrianglemarker");
			// Both buttons share one handler; ActionNodeClicked tells a group from an action by
			// the node.
			DrillButton.Clicked += DoButton_Clicked;

			TooltipController = gameObject.AddComponent<TooltipController>();
		}

		public void InitializeActionListItem(GameManager gameManager, RevisedActionListController actionListController, ActionTreeNode actionNode, Vector2 cellSize) {
			this.GameManager = gameManager;
			this.ActionListController = actionListController;
			this.ActionNode = actionNode;

			// Computed once and passed to both SetSummary and SetOutcomes.
			var hasOutcomes = ActionNode.Action != null && ActionNode.Action.BestMoralActOutcomes.Any();
			var backRect = SetBackground(cellSize);
			// Must run after SetBackground, which resets the color that SetSummary may then darken
			// for a disabled action.
			var isDisabled = SetSummary(gameManager, ActionNode, hasOutcomes, ref backRect);
			SetCostText(cellSize);
			SetOutcomes(gameManager, ActionNode.Action, hasOutcomes, backRect, cellSize);
			SetButton(cellSize, isDisabled);

			// The tooltip is attached to the title text; group rows have theirs cleared so a
			// reused cell shows no stale description.
			this.TooltipController.InitializeTooltipController(this.GameManager);

			if (ActionNode.Action == null) {
				this.TooltipController.ClearTooltip(SummaryText.ContainerObject);
			} else {
				this.TooltipController.SetDelayedTooltipText(
					SummaryText.ContainerObject,
					ActionNode.Action.Description
				);
			}
		}
		// </init>

		// -----------------------------------------------------------------

		// <class events>

		private void ActionListItem_PointerClicked(object sender, PointerEventData eventData) {
			// Navigation requires an action row, a help topic and the help-tooltip setting.
			if (ActionNode.Action != null
				&& ActionNode.Action.HelpTopic != null
				&& Settings.ShowHelpTooltips) {
				GameManager.Codex.NavigateTo(ActionNode.Action.HelpTopic);
				MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
			}

		}
		// </class events>

		// -----------------------------------------------------------------

		// <display methods>

		private Rect SetBackground(Vector2 cellSize) {
			// The background leaves room for the cost column and the button. For example, a width
			// of 400 with no indent gives 400 - 48 - 2 - 64 = 286.
			var backRect = new Rect(ActionNode.Indent ? 16 : 0, 0, cellSize.x - ButtonSize.x - Spacing.x - CostTextSize.x - (ActionNode.Indent ? 16 : 0), CellHeight);

			UIFactory.SetPositionInFixedParent(Background.gameObject, backRect);
			Background.color = ColorLibrary.Textbox.ToColor();
			
			return backRect;
		}

		private bool SetSummary(GameManager gameManager, ActionTreeNode actionNode, bool hasOutcomes, ref Rect backRect) {
			var summaryRect = backRect;
			UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, summaryRect);

			LazyText text;

			// Group Name rows
			if (actionNode.Action == null) {
				text = LazyText.Get(actionNode.GroupName.ToUpper());
			}
			// Action rows
			else {
				text = LazyText.Get(actionNode.Action.GetTitle(this.ActionListController.Focus));
				if (!actionNode.Action.IsValid) {
					text.Append(Parameters.GetString("Action.InvalidActionTag"));
				}
			}

			// Uses the action's own IsDisabled(), not the node's IsDisabled property.
			var isDisabled = actionNode.Action != null && actionNode.Action.IsDisabled();

			if (isDisabled) {
				Background.color = ColorLibrary.TextboxDark.ToColor();
			}

			if (actionNode.Action == null) {
				SummaryText.InitializeTextRenderer(
					gameManager,
					TextType.Toolbar,
					TextAlignmentOptions.Left,
					text,
					TextLinkMode.Active,
					ColorLibrary.Header.ToColor());
			} else {
				// Passes no text at first so that FixTruncatedLinks is set before SetText lays out
				// the title.
				SummaryText.InitializeTextRenderer(
					gameManager,
					TextType.Tooltip,
					ActionListController.Focus == null ? TextAlignmentOptions.Left
						: TextAlignmentOptions.TopLeft,
					null,
					TextLinkMode.Active,
					isDisabled ? new Color(0.5f, 0.5f, 0.5f, 1f) : (Color?) null
				);
				SummaryText.FixTruncatedLinks = true;
				SummaryText.SetText(text);
			}

			return isDisabled;
		}

		private void SetCostText(Vector2 cellSize) {
			// The cost box sits at the bottom of the column left of the button. With a width of
			// 400, it is at x = 400 - 48 - 2 - 64 = 286 and y = 44 - 26 = 18, and measures 64 by
			// 26.
			var costTextRect = new Rect(
				cellSize.x - ButtonSize.x - Spacing.x - CostTextSize.x,
				CellHeight - CostTextSize.y,
				CostTextSize.x,
				CostTextSize.y);

			UIFactory.SetPositionInFixedParent(CostText.ContainerObject, costTextRect);

			var newText = LazyText.Get();
			if (ActionNode.Action != null) {
				// The cost is wrapped in the <nv> tag when the action cannot be paid for.
				if (!ActionNode.Action.CanPayCost) {
					newText.Append("<nv>");
				}
				newText.Append(ActionNode.Action.Cost);
				if (!ActionNode.Action.CanPayCost) {
					newText.Append("</nv>");
				}
			}

			CostText.InitializeTextRenderer(
				GameManager,
				TextType.Tooltip,
				TextAlignmentOptions.Right,
				newText,
				TextLinkMode.Inactive
			);
		}

		private void SetOutcomes(GameManager gameManager, CharacterActionView charAction, bool hasOutcomes, Rect backRect, Vector2 cellSize) {
			if (hasOutcomes) {
				// With a width of 400, the outcomes sit at x = 400 - 48 - 64 = 288, y = 2, and
				// measure 60 by 16.
				Rect outcomeRect = new Rect(
					cellSize.x - ButtonSize.x - OutcomesSize.x,
					Spacing.x,
					OutcomesSize.x - Spacing.x * 2,
					OutcomesSize.y
				);

				UIFactory.SetPositionInFixedParent(SimpleOutcomeControl.gameObject, outcomeRect);
				SimpleOutcomeControl.InitializeSimpleOutcomeControl(gameManager, new Vector2(outcomeRect.width, outcomeRect.height), outcomeRect.height / 2f, true);
				SimpleOutcomeControl.Set(charAction.BestMoralActOutcomes.ToList());
				SimpleOutcomeControl.gameObject.SetActive(true);
			} else {
				// Hidden when there are no outcomes, so a reused cell doesn't show a previous
				// row's outcomes.
				SimpleOutcomeControl.gameObject.SetActive(false);
			}


		}

		private void SetButton(Vector2 cellSize, bool isDisabled) {
			// The button takes the rightmost 48 by 44 of the cell; only one of the two buttons is
			// active at a time.
			var doRect = new Rect(
				cellSize.x - ButtonSize.x,
				0f,
				ButtonSize.x,
				ButtonSize.y);

			if (ActionNode.Action == null) {
				DoButton.gameObject.SetActive(false);
				DrillButton.gameObject.SetActive(true);

				UIFactory.SetPositionInFixedParent(DrillButton.gameObject, doRect);
			} else {
				DoButton.gameObject.SetActive(true);
				DrillButton.gameObject.SetActive(false);

				UIFactory.SetPositionInFixedParent(DoButton.gameObject, doRect);
				// A disabled action keeps its Act button but greys it out.
				DoButton.IsButtonEnabled = !isDisabled;
			}

		}

		// </display methods>

		// -----------------------------------------------------------------

		// <event handlers>

		private void DoButton_Clicked(object sender, PointerEventData eventData) {
			// The handler always passes true for skipConfirmation.
			ActionListController.ActionNodeClicked(ActionNode, true);
		}

		// </event handlers>

		// -----------------------------------------------------------------

		// <object pool>

		public override void OnPoolRelease() {
			// Hides any open tooltip and clears references before the cell returns to the pool.
			this.TooltipController.Hide();
			this.GameManager = null;
			this.ActionNode = null;
		}

		// </object pool>
	}

	// </ActionListItem>
}
