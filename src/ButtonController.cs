using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Main menu button: a UnityEngine.UI.Button tinting its image through the four colours of
/// SetColors, with a centred label. Clicked is raised for left clicks while the button is enabled.
/// </summary>
internal class ButtonController : ExtendedBehaviour, IPointerClickHandler
{
    private Button Button;
    private Image Image;
    private TextRenderer Label;

    /// <summary>
    /// The sender is this controller.
    /// </summary>
    public event PointerEventHandler Clicked;

    private void Awake()
    {
        name = "Button";

        Image = gameObject.GetAddComponent<Image>()
            .SetConcise(Color.white, UIFactory._BorderSprite, null, Image.Type.Sliced);

        Button = gameObject.GetAddComponent<Button>();
        Button.targetGraphic = Image;
        SetColors(UIFactory._ButtonColorNormal, UIFactory._ButtonColorHighlighted, UIFactory._ButtonColorPressed,
            UIFactory._ButtonColorDisabled);

        Label = TextRenderer.CreateWithinContainer(gameObject);
        UIFactory.SetCustomStretch(Label.ContainerObject);
        Label.InitializeTextRenderer(null, TextType.Exo2Bold14Pt, TextAlignmentOptions.Center);
    }

    public void SetText(string text)
    {
        Label.SetTextExt(text);
    }

    /// <summary>
    /// Leaves the image a plain rectangle in the button colours.
    /// </summary>
    public void ClearImage()
    {
        Image.sprite = null;
    }

    /// <summary>
    /// Without a disabled colour the current one is kept.
    /// </summary>
    public void SetColors(Color normal, Color highlighted, Color pressed, Color? disabled = null)
    {
        ColorBlock colors = Button.colors;
        colors.normalColor = normal;
        colors.highlightedColor = highlighted;
        colors.pressedColor = pressed;
        if (disabled.HasValue)
        {
            colors.disabledColor = disabled.Value;
        }
        colors.colorMultiplier = 1f;
        Button.colors = colors;
    }

    /// <summary>
    /// A disabled button shows its disabled colour and raises no Clicked.
    /// </summary>
    public void SetStatus(bool isEnabled)
    {
        Button.interactable = isEnabled;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && Button.IsInteractable())
        {
            AudioHelper.ButtonClick();
            Clicked?.Invoke(this, eventData);
        }
    }
}
