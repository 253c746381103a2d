/*
 * Shows a star system's installations as one tab of a tabbed panel. Initialization gives the
 * installations list the main panel's width. Each SetEntity then titles the tab, fills the list
 * for the system, and sizes the list and the main panel from the list's measured height, so the
 * tab grows or shrinks with its rows.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The star-system panel's own tab: the cards of the system's installations
/// (InstallationsPanelController).
/// </summary>
internal class StarSystemDetailsSubPanel : ExternalSubPanelController, TabbedSubPanelsController.IInternalSubPanel
{
    private InstallationsPanelController Installations;

    protected override void Awake()
    {
        base.Awake();
        Installations = UIFactory.CreateWithComponent<InstallationsPanelController>(MainPanel);
    }

    public void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea)
    {
        InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());
        Installations.InitializeInstallationsPanelController(GameManager, MainPanelSize.x);
    }

    public override void SetEntity(EntityView entity)
    {
        base.SetEntity(entity);

        // The cast throws for any entity that is not a StarSystemView, so this tab takes only star
        // systems.
        StarSystemView starSystem = (StarSystemView)entity;
        SetTitle(LazyText.Get(Parameters.GetString("StarSystemPanel.DetailsSubPanel.Title")),
            GameManager.Game.GetTextSimple("StarSystemPanel.DetailsSubPanel.Tooltip", starSystem), "icon_investigator");

        Installations.Set(starSystem);

        // No rows, no height: an empty colonised system comes out a row's spacing below zero.
        float height = Mathf.Max(0f, Installations.Size.y);
        Installations.gameObject.SetPositionInFixedParent(new Rect(0f, 0f, MainPanelSize.x, height));

        // The parent layout reads this preferred height, so the tab takes exactly the list's
        // clamped height.
        MainPanel.GetComponent<LayoutElement>().preferredHeight = height;
    }
}
