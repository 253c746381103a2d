using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A labelled UnityEngine.UI.Toggle. Create gives a check box left of the label; CreateText gives
/// a label alone that is backed by a highlight while checked. Clicking anywhere on it flips it.
/// </summary>
internal class ToggleController : ExtendedBehaviour
{
    public delegate void ValueChangedEventHandler(object sender, bool isChecked);

    public static readonly Vector2 DefaultSize = new Vector2(150f, 21f);

    private const float BoxSize = 14f;
    private const float BoxInset = 3f;
    private const float LabelSpacing = 6f;

    private static readonly Color MenuHighlightColor = new Color(1f, 0.5f, 0f);

    private Toggle Toggle;
    private TextRenderer Label;

    /// <summary>
    /// Only for check box toggles.
    /// </summary>
    private Image Box;

    /// <summary>
    /// The check mark of a check box toggle, or the highlight behind a text toggle; shown while
    /// checked.
    /// </summary>
    private Image CheckedGraphic;

    /// <summary>
    /// Raised when the checked state changes, by a click or by IsChecked; the sender is this
    /// controller.
    /// </summary>
    public event ValueChangedEventHandler ValueChanged;

    public bool IsChecked
    {
        get { return Toggle.isOn; }
        set { Toggle.isOn = value; }
    }

    public static ToggleController Create(GameObject parent)
    {
        ToggleController toggle = UIFactory.CreateWithComponent<ToggleController>("Toggle", parent);
        toggle.AddCheckBox();
        return toggle;
    }

    public static ToggleController CreateText(GameObject parent)
    {
        ToggleController toggle = UIFactory.CreateWithComponent<ToggleController>("Text Toggle", parent);
        toggle.AddTextHighlight();
        return toggle;
    }

    /// <summary>
    /// The transparent image makes the whole rect clickable; the layout element gives the toggle its
    /// default size in layout groups.
    /// </summary>
    private void Awake()
    {
        gameObject.GetAddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        UIFactory.SetSize(gameObject, DefaultSize);
        UIFactory.AddLayoutElement(gameObject, DefaultSize.x, DefaultSize.y);

        Toggle = gameObject.AddComponent<Toggle>();
        Toggle.onValueChanged.AddListener(Toggle_ValueChanged);

        Label = TextRenderer.CreateWithinContainer(gameObject);
        UIFactory.SetCustomStretch(Label.ContainerObject);
        Label.InitializeTextRenderer(null, TextType.SignikaNegative12Pt, TextAlignmentOptions.MidlineLeft);
    }

    private void AddCheckBox()
    {
        Box = UIFactory.CreateWithComponent<Image>("Box", gameObject)
            .SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());
        RectTransform boxTransform = (RectTransform)Box.transform;
        boxTransform.anchorMin = new Vector2(0f, 0.5f);
        boxTransform.anchorMax = new Vector2(0f, 0.5f);
        boxTransform.pivot = new Vector2(0f, 0.5f);
        boxTransform.sizeDelta = new Vector2(BoxSize, BoxSize);
        boxTransform.anchoredPosition = Vector2.zero;

        CheckedGraphic = UIFactory.CreateWithComponent<Image>("Checkmark", Box.gameObject)
            .SetConcise(ColorLibrary.UIHighlighted.ToColor());
        CheckedGraphic.raycastTarget = false;
        RectTransform checkTransform = (RectTransform)CheckedGraphic.transform;
        UIFactory.SetCustomStretch(CheckedGraphic.gameObject);
        checkTransform.offsetMin = new Vector2(BoxInset, BoxInset);
        checkTransform.offsetMax = new Vector2(-BoxInset, -BoxInset);

        // The label starts right of the box.
        ((RectTransform)Label.ContainerObject.transform).offsetMin = new Vector2(BoxSize + LabelSpacing, 0f);

        UpdateCheckedGraphic();
    }

    private void AddTextHighlight()
    {
        CheckedGraphic = UIFactory.CreateWithComponent<Image>("Highlight", gameObject)
            .SetConcise(ColorLibrary.UIHighlighted.ToColor().SetAlpha(0.25f));
        CheckedGraphic.raycastTarget = false;
        UIFactory.SetCustomStretch(CheckedGraphic.gameObject);
        // Drawn first, so the label lies over it.
        CheckedGraphic.transform.SetAsFirstSibling();

        Label.alignment = TextAlignmentOptions.Center;

        UpdateCheckedGraphic();
    }

    /// <summary>
    /// Sets the state without raising ValueChanged, for syncing the toggle with stored settings.
    /// </summary>
    public void SetCheckedSilent(bool isChecked)
    {
        Toggle.SetIsOnWithoutNotify(isChecked);
        UpdateCheckedGraphic();
    }

    public void SetText(LazyText text)
    {
        Label.SetText(text);
    }

    public void SetTextColor(Color color)
    {
        Label.color = color;
    }

    /// <summary>
    /// The main menu look: the menu font, a black bordered box and orange checked marks. The text
    /// colour is left as set.
    /// </summary>
    public void RestyleMenu()
    {
        Label.SetTextType(TextType.OpenSans15Pt);

        if (Box != null)
        {
            Box.SetConcise(Color.black, UIFactory._BorderSprite, Image.Type.Sliced);
            CheckedGraphic.color = MenuHighlightColor;
        }
        else
        {
            CheckedGraphic.color = MenuHighlightColor.SetAlpha(0.25f);
        }
    }

    private void UpdateCheckedGraphic()
    {
        if (CheckedGraphic != null)
        {
            CheckedGraphic.enabled = Toggle.isOn;
        }
    }

    private void Toggle_ValueChanged(bool isOn)
    {
        UpdateCheckedGraphic();
        ValueChanged?.Invoke(this, isOn);
    }
}
