using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The star-system panel's own tab: the cards of the system's installations
/// (InstallationsPanelController), or a line saying it has none.
/// </summary>
internal class StarSystemDetailsSubPanel : ExternalSubPanelController, TabbedSubPanelsController.IInternalSubPanel
{
    private const float TextHeight = 40f;

    private InstallationsPanelController Installations;
    private TextRenderer NoInstallationsText;

    protected override void Awake()
    {
        base.Awake();
        Installations = UIFactory.CreateWithComponent<InstallationsPanelController>(MainPanel);
        NoInstallationsText = TextRenderer.CreateWithinContainer(MainPanel);
    }

    public void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea)
    {
        InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());
        Installations.InitializeInstallationsPanelController(GameManager, MainPanelSize.x);
        NoInstallationsText.InitializeTextRenderer(GameManager, TextType.ContentText, TextAlignmentOptions.Center,
            LazyText.Get(Parameters.GetString("StarSystemPanel.DetailsSubPanel.NoInstallations")));
    }

    public override void SetEntity(EntityView entity)
    {
        base.SetEntity(entity);

        StarSystemView starSystem = (StarSystemView)entity;
        SetTitle(LazyText.Get(Parameters.GetString("StarSystemPanel.DetailsSubPanel.Title")),
            GameManager.Game.GetTextSimple("StarSystemPanel.DetailsSubPanel.Tooltip", starSystem), "icon_investigator");

        Installations.Set(starSystem);

        // No rows, no height: an empty colonised system comes out a row's spacing below zero.
        bool hasInstallations = Installations.Size.y > 0f;
        Installations.gameObject.SetActive(hasInstallations);
        NoInstallationsText.ContainerObject.SetActive(!hasInstallations);

        float height = hasInstallations ? Installations.Size.y : TextHeight;
        Installations.gameObject.SetPositionInFixedParent(new Rect(0f, 0f, MainPanelSize.x, Mathf.Max(0f, Installations.Size.y)));
        NoInstallationsText.ContainerObject.SetPositionInFixedParent(new Rect(0f, 0f, MainPanelSize.x, TextHeight));

        MainPanel.GetComponent<LayoutElement>().preferredHeight = height;
    }
}
