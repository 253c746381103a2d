using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Tooltip for a character: a window titled with the name, holding the decorated portrait beside
/// the character's data card (relationship, age, opinion, reputation, happiness) and the skills bar
/// below them.
/// </summary>
internal class RevisedCharacterTooltipController : PooledBehaviour
{
    private const float Width = 400f;
    private const float Scale = 0.875f;
    private const float Margin = 8f;
    private const float Spacing = 8f;
    private const float PortraitSize = 128f;

    private static readonly Rect SkillsRect = new Rect(Margin, Margin, CharacterSkillsBarController.Size.x, CharacterSkillsBarController.Size.y);
    private static readonly Rect PortraitRect = new Rect(Margin, SkillsRect.yMax + Spacing, PortraitSize, PortraitSize);
    private static readonly Rect DataRect = new Rect(PortraitRect.xMax + Spacing, PortraitRect.y, Width - PortraitRect.xMax - Spacing - Margin, PortraitSize);
    private static readonly float Height = DataRect.yMax + Margin + WindowController.HeaderHeight;

    private WindowController Window;
    private DecoratedPortraitController Portrait;
    private CharacterSummaryDataController Data;
    private CharacterSkillsBarController Skills;

    /// <summary>
    /// The children subscribe to the game when initialized, so they are initialized once per game
    /// rather than on every reuse from the pool.
    /// </summary>
    private GameManager InitializedFor;

    private void Awake()
    {
        name = "Character Tooltip";

        RectTransform rectTransform = gameObject.AddComponent<RectTransform>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        Portrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(Window.Content);
        UIFactory.SetPositionInFixedParent(Portrait.gameObject, PortraitRect);

        Data = UIFactory.CreateWithComponent<CharacterSummaryDataController>(Window.Content);
        UIFactory.SetPositionInFixedParent(Data.gameObject, DataRect);

        Skills = UIFactory.CreateWithComponent<CharacterSkillsBarController>(Window.Content);
        UIFactory.SetPositionInFixedParent(Skills.gameObject, SkillsRect);

        UIFactory.SetSize(gameObject, Width, Height);

        // Drawn smaller than its layout, as the other entity tooltips are.
        rectTransform.localScale = new Vector3(Scale, Scale, 1);
    }

    public void InitializeRevisedCharacterTooltip(GameManager gameManager)
    {
        Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Window);

        if (InitializedFor != gameManager)
        {
            InitializedFor = gameManager;

            // A tooltip only shows: its portrait has no tooltip or click of its own.
            Portrait.InitializeDecoratedPortraitController(gameManager, false, false, false, true);
            Data.InitializeCharacterSummaryDataController(gameManager, DataRect.size, 10f, 20f);
            Skills.InitializeCharacterSkillsBarController(gameManager);
        }
    }

    public void Set(CharacterView character)
    {
        name = "Character Tooltip (" + character.GetName() + ")";
        Window.Set(character.GetName());

        Portrait.Set(character, null);
        Data.Set(character);
        Skills.Set(character);
    }
}
