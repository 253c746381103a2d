/*
 * Shows every available action in a dark, fixed-size window: an explanatory label plus a list that
 * can be drilled into. The window must be initialized after Awake has created its children. It
 * then listens to the ActionManager and closes as soon as acting is disabled. The OK button
 * doubles as a Back button while the list is below its root level.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;

internal class ActionsPanelController : TopLevelWindowController {
	private static readonly Rect PanelRect = new Rect(0, 0, 636, 720);
	private TextRenderer Label;
	private RevisedActionListController ActionListController;
	private Rect ActionListRect;

	public ActionsPanelController() {
	}

	protected override void Awake() {
		base.Awake();
		IsDarkBackground = true;
		SetTitle(Parameters.GetString("AllActionsWindow.Title"));
		OKButtonText = Parameters.GetString("AllActionsWindow.BackButton");
		Label = TextRenderer.CreateWithinContainer(Content);
		ActionListController = UIFactory.CreateWithComponent<RevisedActionListController>(Content);
		UIFactory.SetSize(gameObject, PanelRect.width, PanelRect.height);
	}

	public void InitializeActionsPanelController(GameManager gameManager) {
		InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true);
		Label.InitializeTextRenderer(gameManager, TextType.ConversationResponse, TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("UI.AllActionsPanel.Message")), TextLinkMode.Inactive);
		Label.margin = new Vector4(8, 8, 8, 8);
		ActionListController.InitializeRevisedActionListController(gameManager, null, ActionListRect.width - 20);
		// Choosing an action and ending the turn both disable acting, so either one closes this
		// panel.
		GameManager.ActionManager.InteractionDisabled += ActionManager_InteractionDisabled;
	}

    private void ActionManager_InteractionDisabled() {
		OnClosed();
	}

	protected override void OnRectTransformDimensionsChange() {
		base.OnRectTransformDimensionsChange();
		// The label's rect starts at ContentSize.y - 68 and is 85 tall, and the list gets height
		// ContentSize.y - 68, so the two meet at the same edge. For example, with ContentSize.y =
		// 600 the list spans 0–532 and the label spans 532–617. The label starts at -Margin.x and
		// is the full panel width.
		Rect labelRect = new Rect(-Margin.x, ContentSize.y - 68, PanelRect.width, 85);
		UIFactory.SetPositionInFixedParent(Label.ContainerObject, labelRect);
		ActionListRect = new Rect(0, 0, ContentSize.x + Margin.z, ContentSize.y - 68);
		UIFactory.SetPositionInFixedParent(ActionListController.gameObject, ActionListRect);
	}

	public override void UpdateContents() {
		ActionListController.Refresh();
	}

	/// <summary>
	/// Returns true only at the list's root level. Deeper down it moves up one level and returns
	/// false instead.
	/// </summary>
	protected override bool OnOKButtonClicked() {
		if (ActionListController.IsRootLevel()) {
			return true;
		}
		ActionListController.DrillUp();
		return false;
	}
}
