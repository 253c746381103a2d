using System;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-line text field on a TMP_InputField. ValueChanged follows every change of the text,
/// typed or set through Text; EditEnded comes when the player finishes editing.
/// </summary>
internal class InputFieldController : ExtendedBehaviour
{
    private static readonly Vector2 TextPadding = new Vector2(6f, 2f);

    private TMP_InputField InputField;
    private Image Background;
    private TextMeshProUGUI TextComponent;

    public event Action<InputFieldController> ValueChanged;
    public event Action<InputFieldController> EditEnded;

    public string Text
    {
        get { return InputField.text; }
        set { InputField.text = value ?? string.Empty; }
    }

    /// <summary>
    /// 0 means no limit.
    /// </summary>
    public int CharacterLimit
    {
        get { return InputField.characterLimit; }
        set { InputField.characterLimit = value; }
    }

    public static InputFieldController Create(GameObject parent)
    {
        return UIFactory.CreateWithComponent<InputFieldController>("Input Field", parent);
    }

    /// <summary>
    /// Built in the game style; the menus call RestyleMenu.
    /// </summary>
    private void Awake()
    {
        Background = gameObject.GetAddComponent<Image>();

        // The text area clips the text to the field, inset by the padding.
        GameObject textArea = UIFactory.CreateEmpty("Text Area", gameObject);
        UIFactory.SetCustomStretch(textArea);
        RectTransform textAreaTransform = (RectTransform)textArea.transform;
        textAreaTransform.offsetMin = TextPadding;
        textAreaTransform.offsetMax = -TextPadding;
        textArea.AddComponent<RectMask2D>();

        TextComponent = UIFactory.CreateWithComponent<TextMeshProUGUI>("Text", textArea);
        UIFactory.SetCustomStretch(TextComponent.gameObject);
        TextComponent.alignment = TextAlignmentOptions.MidlineLeft;

        InputField = gameObject.AddComponent<TMP_InputField>();
        InputField.targetGraphic = Background;
        InputField.textViewport = textAreaTransform;
        InputField.textComponent = TextComponent;
        InputField.onValueChanged.AddListener(InputField_ValueChanged);
        InputField.onEndEdit.AddListener(InputField_EndEdit);

        RestyleGame();
    }

    private void OnDestroy()
    {
        ValueChanged = null;
        EditEnded = null;
    }

    /// <summary>
    /// The main menu look: the menu font on a black bordered field.
    /// </summary>
    public void RestyleMenu()
    {
        Background.SetConcise(Color.black, UIFactory._BorderSprite, Image.Type.Sliced);
        SetFont(TextType.OpenSans15Pt, new Color(0.9f, 0.9f, 0.9f));
    }

    /// <summary>
    /// The in-game look: the interface font on the darker window tint.
    /// </summary>
    public void RestyleGame()
    {
        Background.SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());
        SetFont(TextType.SignikaNegative14Pt, ColorLibrary.TextNormal.ToColor());
    }

    /// <summary>
    /// Gives the field the keyboard focus, so typing goes into it.
    /// </summary>
    public void Focus()
    {
        InputField.Select();
        InputField.ActivateInputField();
    }

    private void SetFont(TextType textType, Color color)
    {
        FontConfig fontConfig = TextRenderer.FontConfigMap[textType];
        TextComponent.font = fontConfig.Font;
        TextComponent.fontSize = fontConfig.FontSize;
        TextComponent.color = color;
    }

    private void InputField_ValueChanged(string text)
    {
        ValueChanged?.Invoke(this);
    }

    private void InputField_EndEdit(string text)
    {
        EditEnded?.Invoke(this);
    }
}
