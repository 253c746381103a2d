using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

/// <summary>
/// The panel of a house, faction or league: the data card of its house (a faction's leading
/// house, a league's archon house) and the engine's tabs for the entity itself (Accounts for a
/// house).
/// </summary>
internal class DomainPanelController : FixedEntityPanel
{
    private DomainSummaryDataController DataCard;

    protected override float SummaryHeight => 160f;

    protected override void Awake()
    {
        base.Awake();
        name = "Domain Panel";

        DataCard = UIFactory.CreateWithComponent<DomainSummaryDataController>(Summary);
    }

    protected override void InitializeSummary(Vector2 size)
    {
        DataCard.gameObject.SetPositionInFixedParent(new Rect(0f, 0f, size.x, size.y));
        DataCard.InitializeDomainSummaryDataController(GameManager, size, 22f, new Vector2(4f, 4f));
    }

    protected override void SetSummary(EntityView entity)
    {
        HouseView house = entity.GetHouse();
        DataCard.gameObject.SetActive(house != null);
        if (house != null)
        {
            DataCard.Set(house);
        }
    }
}
