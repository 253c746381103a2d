using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

/// <summary>
/// A character's panel: the skills bar, the character's card and data card, and the tabs, the
/// first of them the character's details (opinion of the contrast, reputation, happiness).
/// </summary>
internal class RevisedCharacterPanelController : FixedEntityPanel
{
    private const float CardHeight = 128f;
    private const float Spacing = 6f;

    private CharacterSkillsBarController SkillsBar;
    private RevisedCharacterCardController Card;
    private CharacterSummaryDataController DataCard;

    protected override float SummaryHeight => 227f;

    protected override void Awake()
    {
        base.Awake();
        name = "Character Panel";

        SkillsBar = UIFactory.CreateWithComponent<CharacterSkillsBarController>(Summary);
        Card = UIFactory.CreateWithComponent<RevisedCharacterCardController>(Summary);
        DataCard = UIFactory.CreateWithComponent<CharacterSummaryDataController>(Summary);
    }

    protected override void InitializeSummary(Vector2 size)
    {
        SkillsBar.InitializeCharacterSkillsBarController(GameManager);
        SkillsBar.gameObject.SetPositionInFixedParent(new Rect(0f, size.y - CharacterSkillsBarController.Size.y, size.x, CharacterSkillsBarController.Size.y));

        float belowBar = size.y - CharacterSkillsBarController.Size.y - Spacing;
        float cardWidth = CardHeight * RevisedCharacterCardController.AspectRatio;
        Card.gameObject.SetPositionInFixedParent(new Rect(0f, belowBar - CardHeight, cardWidth, CardHeight));
        // The panel already shows this character, so a click on its own portrait focuses nothing.
        Card.InitializeRevisedCharacterCardController(GameManager, true, false);

        Vector2 dataCardSize = new Vector2(size.x - cardWidth - Spacing, belowBar);
        DataCard.gameObject.SetPositionInFixedParent(new Rect(cardWidth + Spacing, 0f, dataCardSize.x, dataCardSize.y));
        DataCard.InitializeCharacterSummaryDataController(GameManager, dataCardSize, 8f, 22f);
    }

    protected override void SetSummary(EntityView entity)
    {
        CharacterView character = (CharacterView)entity;
        SkillsBar.Set(character);
        Card.Set(character, null, null);
        DataCard.Set(character);
    }

    /// <summary>
    /// The details tab comes first, before the engine's tabs (Family is the second button).
    /// </summary>
    protected override void SetTabs(Vector2 size)
    {
        Tabs.Set(size, Entity, GetDetailsTab, "happiness", "Panel.Feelings.Title.Tooltip", 0, true);
    }

    private static PooledBehaviour GetDetailsTab(GameObject parent)
    {
        return MainManager.GlobalObjectPool.Get<CharacterDetailsSubPanel>(parent);
    }
}
