using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

/// <summary>
/// A star system's panel: its data card (faction, economy, ruler and heir) and the tabs:
/// Claimants, the system's details (its installations' cards) and Rebellion Risk.
/// </summary>
internal class RevisedStarSystemPanelController : FixedEntityPanel
{
    private StarSystemSummaryDataController DataCard;

    protected override float SummaryHeight => 185f;

    protected override void Awake()
    {
        base.Awake();
        name = "Star System Panel";

        DataCard = UIFactory.CreateWithComponent<StarSystemSummaryDataController>(Summary);
    }

    protected override void InitializeSummary(Vector2 size)
    {
        DataCard.gameObject.SetPositionInFixedParent(new Rect(0f, 0f, size.x, size.y));
        DataCard.InitializeStarSystemSummaryDataController(GameManager, size, 20f, new Vector2(4f, 4f));
    }

    protected override void SetSummary(EntityView entity)
    {
        DataCard.Set((StarSystemView)entity);
    }

    /// <summary>
    /// The details tab is the second button, after Claimants.
    /// </summary>
    protected override void SetTabs(Vector2 size)
    {
        Tabs.Set(size, Entity, GetDetailsTab, "icon_investigator", "StarSystemPanel.DetailsSubPanel.Tooltip", 1, true);
    }

    private static PooledBehaviour GetDetailsTab(GameObject parent)
    {
        return MainManager.GlobalObjectPool.Get<StarSystemDetailsSubPanel>(parent);
    }
}
