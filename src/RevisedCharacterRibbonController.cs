using System;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;

/// <summary>
/// A character in one row: the decorated portrait as a square on the left, then the character's
/// name as a link, then a free text below the name. ConfigureRibbon picks which of the portrait
/// and the name are shown; the text takes whatever room they leave.
/// </summary>
internal class RevisedCharacterRibbonController : ExtendedBehaviour
{
    private const float Spacing = 4f;
    private const float NameHeight = 24f;

    private DecoratedPortraitController Portrait;
    private TextRenderer NameText;
    private TextRenderer Text;
    private UnityEngine.UI.Image Background;

    private GameManager InitializedFor;
    private bool IsShowingPortrait = true;
    private bool IsShowingName = true;

    private void Awake()
    {
        name = "Character Ribbon";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        Background = gameObject.AddComponent<UnityEngine.UI.Image>();
        Background.SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

        Portrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(gameObject);
        NameText = TextRenderer.CreateWithinContainer(gameObject);
        Text = TextRenderer.CreateWithinContainer(gameObject);
    }

    public void InitializeRevisedCharacterRibbonController(GameManager gameManager)
    {
        // The portrait subscribes to the game when initialized; rows that are reused initialize
        // their ribbon again, so it is done once per game.
        if (InitializedFor != gameManager)
        {
            InitializedFor = gameManager;
            Portrait.InitializeDecoratedPortraitController(gameManager);
        }

        NameText.InitializeTextRenderer(gameManager, TextType.Header, TextAlignmentOptions.Left, null, TextLinkMode.Active);
        NameText.margin = new Vector4(Spacing, 0f, Spacing, 0f);
        Text.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);
        Text.margin = new Vector4(Spacing, 0f, Spacing, 0f);

        Layout();
    }

    /// <summary>
    /// Shows only the sections given.
    /// </summary>
    public void ConfigureRibbon(params CharacterRibbonSection[] sections)
    {
        IsShowingPortrait = Array.IndexOf(sections, CharacterRibbonSection.Portrait) >= 0;
        IsShowingName = Array.IndexOf(sections, CharacterRibbonSection.Name) >= 0;

        Layout();
    }

    /// <summary>
    /// A null contrast leaves the choice to the contrast manager; a null atTime means the present.
    /// </summary>
    public void SetCharacter(CharacterView character, CharacterView contrastCharacter = null, WorldTime atTime = null)
    {
        name = character == null ? "Character Ribbon" : "Character Ribbon (" + character.GetName() + ")";

        Portrait.Set(character, contrastCharacter, atTime);
        NameText.SetText(character == null ? LazyText.Get() : LazyText.Get(new SimpleTextElement(character.GetName(), null, character)));
    }

    public void SetText(LazyText text)
    {
        Text.SetText(text);
    }

    private void OnRectTransformDimensionsChange()
    {
        Layout();
    }

    /// <summary>
    /// The portrait is as tall as the ribbon; the name sits at the top of the rest and the text
    /// fills what is below it.
    /// </summary>
    private void Layout()
    {
        // Unity may call this while Awake is still building the children.
        if (Text == null)
            return;

        Vector2 size = ((RectTransform)transform).rect.size;

        Portrait.gameObject.SetActive(IsShowingPortrait);
        Rect portraitRect = new Rect(0f, 0f, IsShowingPortrait ? size.y : 0f, size.y);
        Portrait.gameObject.SetPositionInFixedParent(portraitRect);

        float textX = IsShowingPortrait ? portraitRect.xMax + Spacing : 0f;
        float nameHeight = IsShowingName ? Math.Min(NameHeight, size.y) : 0f;

        NameText.ContainerObject.SetActive(IsShowingName);
        NameText.ContainerObject.SetPositionInFixedParent(new Rect(textX, size.y - nameHeight, size.x - textX, nameHeight));
        Text.ContainerObject.SetPositionInFixedParent(new Rect(textX, 0f, size.x - textX, size.y - nameHeight));
    }
}
