using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;

/// <summary>
/// Summary of a house's domain: the flag beside the domain's data card (kind, war or peace,
/// members, systems, vassals, head's portrait) and, when the house has a head, a row with the
/// head's name and skills. Its height therefore depends on the house; Size gives it after Set.
/// </summary>
internal class DomainSummaryController : ExtendedBehaviour
{
    private const float Width = 400f;
    private const float Margin = 8f;
    private const float Spacing = 8f;
    private const float FlagSize = 76f;
    private const float DataHeight = 128f;
    private const float HeadNameHeight = 24f;

    private static readonly Vector2 DataSize = new Vector2(Width - Margin * 2f - FlagSize - Spacing, DataHeight);
    private static readonly float HeadRowHeight = HeadNameHeight + CharacterSkillsBarController.Size.y;

    private DomainCardBaseController Flag;
    private DomainSummaryDataController Data;
    private TextRenderer HeadName;
    private CharacterSkillsBarController HeadSkills;

    /// <summary>
    /// The children subscribe to the game when initialized, so they are initialized once per game
    /// rather than each time the pooled tooltip holding this summary is reused.
    /// </summary>
    private GameManager InitializedFor;

    public Vector2 Size { get; private set; }

    private void Awake()
    {
        name = "Domain Summary";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        Flag = UIFactory.CreateWithComponent<DomainCardBaseController>(gameObject);
        Flag.InitializeDomainCardBaseController();

        Data = UIFactory.CreateWithComponent<DomainSummaryDataController>(gameObject);

        HeadName = TextRenderer.CreateWithinContainer(gameObject);
        HeadSkills = UIFactory.CreateWithComponent<CharacterSkillsBarController>(gameObject);
    }

    public void InitializeDomainSummaryController(GameManager gameManager)
    {
        if (InitializedFor != gameManager)
        {
            InitializedFor = gameManager;

            Data.InitializeDomainSummaryDataController(gameManager, DataSize, 20f, new Vector2(4f, 4f));
            HeadName.InitializeTextRenderer(gameManager, TextType.Explanatory, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
            HeadSkills.InitializeCharacterSkillsBarController(gameManager);
        }
    }

    /// <summary>
    /// Lays the summary out from the top down, the head row last, and sets Size to fit.
    /// </summary>
    public void Set(HouseView house)
    {
        name = "Domain Summary (" + house.GetName() + ")";

        CharacterView head = house.CurrentHead;

        Size = new Vector2(Width, Margin + DataHeight + (head != null ? Spacing + HeadRowHeight : 0f) + Margin);

        // Positions are from the bottom, so the top block goes at the full height less its own.
        float top = Size.y - Margin;
        Flag.gameObject.SetPositionInFixedParent(new Rect(Margin, top - FlagSize, FlagSize, FlagSize));
        Data.gameObject.SetPositionInFixedParent(new Rect(Margin + FlagSize + Spacing, top - DataHeight, DataSize.x, DataSize.y));

        Flag.Set(house);
        Data.Set(house);

        HeadName.ContainerObject.SetActive(head != null);
        HeadSkills.gameObject.SetActive(head != null);

        if (head != null)
        {
            Rect skillsRect = new Rect(Margin, Margin, CharacterSkillsBarController.Size.x, CharacterSkillsBarController.Size.y);
            HeadSkills.gameObject.SetPositionInFixedParent(skillsRect);
            HeadName.ContainerObject.SetPositionInFixedParent(new Rect(Margin, skillsRect.yMax, Width - Margin * 2f, HeadNameHeight));

            HeadName.SetText(LazyText.Get(new SimpleTextElement(head.GetName(), null, head)));
            HeadSkills.Set(head);
        }
    }
}
