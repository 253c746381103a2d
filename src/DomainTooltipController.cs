/*
 * Shows a domain summary for one house inside a framed window, shrunk to 87.5% scale. Awake builds
 * the window and the summary. InitializeDomainTooltipController must run before Set, since Set
 * titles the window with the domain name, fills the summary, and then sizes the tooltip to 400
 * wide and to the summary height plus the window header.
 */
using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.UI;
using Param = Telmetra.StarDynasties.Engine.Parameters;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.Framework.Engine.Extension;


/// <summary>
/// Tooltip for displaying a summary of a house's domain.
/// </summary>
internal class DomainTooltipController : PooledBehaviour {
    const float Width = 400;
    const float Scale = 0.875f;

    WindowController Window;
    DomainSummaryController Summary;

    #region Unity

    void Awake() {
        gameObject.name = "Domain Tooltip";

        RectTransform transform = gameObject.AddComponent<RectTransform>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        Summary = UIFactory.CreateWithComponent<DomainSummaryController>(Window.Content);

        // Scaling the root shrinks the window and the summary together.
        transform.localScale = new Vector3(Scale, Scale, 1);
    }

    #endregion
    #region Properties
    #endregion
    #region Methods

    public void InitializeDomainTooltipController(GameManager gameManager) {
        Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Window);
        Summary.InitializeDomainSummaryController(gameManager);
    }

    public void Set(HouseView house) {
        var domain = house.GetDomain();
        name = "Domain Tooltip (" + domain.GetName() + ")";
        // The title uses the domain name with its first letter raised to upper case.
        Window.Set(domain.GetName().UpperFirst());

        Summary.Set(house);

        // This needs info about the specific house, including for example whether it has a head, so we can't calculate it before this point.
        UIFactory.SetSize(gameObject, Width, Summary.Size.y + WindowController.HeaderHeight);
        
        // Places the summary at the origin with its own size; this has to follow Summary.Set
        // because the size depends on the house.
        Rect rect = new Rect(0, 0, Summary.Size.x, Summary.Size.y);
        UIFactory.SetPositionInFixedParent(Summary.gameObject, rect);
    }
    #endregion
}
