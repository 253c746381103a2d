/*
 * Shows a tab panel listing actions for one entity, with a separator line and an overlay that
 * explains when acting is not possible. Awake creates the three children. InitializeInternalPanel
 * sets the title and subscribes to the action manager's interaction-disabled event. SetEntity lays
 * the children out, refills the list and rechecks the overlay. The overlay is checked again
 * whenever interaction is disabled, and the subscription is dropped on destroy and on pool
 * release.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


internal class ContextualActionsTabController : ExternalSubPanelController, TabbedSubPanelsController.IInternalSubPanel
{
    Image Seperator;

    RevisedActionListController ActionList;

    TextRenderer CannotActText;


    protected override void Awake()
    {
        base.Awake();
        {
            Seperator = UIFactory.CreateWithComponent<Image>("Seperator", MainPanel.gameObject);
            Seperator.color = Telmetra.StarDynasties.Engine.UI.ColorLibrary.Seperator.ToColor();
        }
        ActionList = UIFactory.CreateWithComponent<RevisedActionListController>(MainPanel.gameObject);
        // The overlay text is created with black at 0.75 alpha.
        CannotActText = TextRenderer.CreateWithinContainer(MainPanel.gameObject, new Color(0f, 0f, 0f, 0.75f));
    }

    public void InitializeInternalPanel(GameManager gameManager, Telmetra.StarDynasties.Engine.Views.Views.EntityView entity, Vector2 drawArea)
    {
        InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());
        // This follows the base initializer, which receives gameManager, because the title and the
        // subscription below read GameManager from the base.
        SetTitle(Telmetra.StarDynasties.Engine.Text.LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("ContextActionsTab.Title")), GameManager.Game.GetTextSimple("ContextActionsTab.Title.Tooltip", entity));

        GameManager.ActionManager.InteractionDisabled += ActionManager_InteractionDisabled;
    }

    public override void OnDestroy()
    {
        if (GameManager != null)
        {
            // A panel that never got a GameManager has nothing to unsubscribe.
            GameManager.ActionManager.InteractionDisabled -= ActionManager_InteractionDisabled;
        }
        base.OnDestroy();
    }

    public override void OnPoolRelease()
    {
        if (GameManager != null)
        {
            // Removing the handler on release keeps a pooled panel from stacking duplicate
            // handlers when InitializeInternalPanel subscribes again.
            GameManager.ActionManager.InteractionDisabled -= ActionManager_InteractionDisabled;
        }
        base.OnPoolRelease();
    }

    public override void SetEntity(Telmetra.StarDynasties.Engine.Views.Views.EntityView entity)
    {
        base.SetEntity(entity);

        // The separator is a 1-unit strip at y = MainPanelSize.y - 1, made 6 wider than the panel.
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, new Rect(0f, MainPanelSize.y - 1f, MainPanelSize.x + 6, 1f));

        // The list rect is 26 wider and 2 shorter than the panel, and its cells are 6 wider than
        // the panel.
        UIFactory.SetPositionInFixedParent(ActionList.gameObject, new Rect(0f, 0f, MainPanelSize.x + 26f, MainPanelSize.y - 2f));
        ActionList.InitializeRevisedActionListController(GameManager, entity, MainPanelSize.x + 6f);

        // Setting the preferred height lets the layout size the panel to the drawn area.
        MainPanel.GetComponent<LayoutElement>().preferredHeight = MainPanelSize.y;

        ShowDisabledOverlayIfRelevant();
    }

    void ActionManager_InteractionDisabled()
    {
        ShowDisabledOverlayIfRelevant();
    }

    void ShowDisabledOverlayIfRelevant()
    {
        if (GameManager.ActionManager.IsActingEnabled)
        {
            CannotActText.ContainerObject.SetActive(false);
        }
        else
        {
            // The overlay covers the same width as the separator and the full panel height, with a
            // 12-unit text margin on every side.
            var scrollRect = new Rect(0f, 0f, MainPanelSize.x + 6, MainPanelSize.y);
            UIFactory.SetPositionInFixedParent(CannotActText.ContainerObject, scrollRect);
            CannotActText.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.ContextActionsCantActNowMessage, TextAlignmentOptions.Center, Telmetra.StarDynasties.Engine.Text.LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("ContextActionsTab.CantActNowMessage")), TextLinkMode.Inactive);
            CannotActText.margin = new Vector4(12f, 12f, 12f, 12f);

            CannotActText.ContainerObject.SetActive(true);
        }
    }
}
