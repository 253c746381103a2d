using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A plain dropdown: a button showing the current value; clicking it opens a list of the values
/// below it, and choosing one sets Value, closes the list and raises ValueChanged with the chosen
/// text. Setting Value from code only changes what is shown.
/// </summary>
internal class DropdownController : ExtendedBehaviour
{
    /// <summary>
    /// The open list is drawn in its own canvas above everything else, as Unity's dropdown does.
    /// </summary>
    private const int ListSortingOrder = 30000;

    private TextStyledButtonController Button;
    private GameObject List;
    private Image ListBackground;
    private readonly List<TextStyledButtonController> OptionButtons = new List<TextStyledButtonController>();
    private readonly List<string> Values = new List<string>();
    private int _Value;

    private Color TextColor = ColorLibrary.TextNormal.ToColor();
    private Color HighlightedColor = UIFactory._ButtonColorHighlighted;
    private Color NormalColor = UIFactory._ButtonColorNormal;
    private Color SelectedColor = UIFactory._ButtonColorPressed;

    public event Action<string> ValueChanged;

    /// <summary>
    /// Index of the current value in the list given to SetValues.
    /// </summary>
    public int Value
    {
        get { return _Value; }
        set
        {
            _Value = value;
            ShowValue();
        }
    }

    private void Awake()
    {
        name = "Dropdown";

        Button = UIFactory.CreateWithComponent<TextStyledButtonController>("Button", gameObject);
        UIFactory.SetCustomStretch(Button.gameObject);
        Button.Clicked += Button_Clicked;

        // Hangs from the bottom edge and grows downwards with the number of values.
        List = UIFactory.CreateEmpty("List", gameObject);
        RectTransform listTransform = (RectTransform)List.transform;
        listTransform.anchorMin = new Vector2(0f, 0f);
        listTransform.anchorMax = new Vector2(1f, 0f);
        listTransform.pivot = new Vector2(0.5f, 1f);
        listTransform.anchoredPosition = Vector2.zero;
        ListBackground = List.AddComponent<Image>().SetConcise(ColorLibrary.WindowBackground.ToColor());
        Canvas listCanvas = List.AddComponent<Canvas>();
        listCanvas.overrideSorting = true;
        listCanvas.sortingOrder = ListSortingOrder;
        List.AddComponent<GraphicRaycaster>();
        List.SetActive(false);

        ApplyColors();
    }

    private void OnDisable()
    {
        List.SetActive(false);
    }

    private void OnDestroy()
    {
        ValueChanged = null;
    }

    /// <summary>
    /// Replaces the values; the current index is kept.
    /// </summary>
    public void SetValues(List<string> values)
    {
        Values.Clear();
        Values.AddRange(values);

        for (int i = 0; i < OptionButtons.Count; i++)
        {
            Destroy(OptionButtons[i].gameObject);
        }
        OptionButtons.Clear();

        // Each option is named after its value, so it can be told apart from the main button. The
        // options are filled in when the list opens: while the list is hidden their Awake has not
        // run yet.
        for (int i = 0; i < Values.Count; i++)
        {
            TextStyledButtonController option = UIFactory.CreateWithComponent<TextStyledButtonController>(Values[i], List);
            int index = i;
            option.Clicked += (s, e) => Option_Clicked(index);
            OptionButtons.Add(option);
        }

        ShowValue();
    }

    /// <summary>
    /// The colours of the text, of a button under the pointer, of a button at rest, of the current
    /// value in the open list, and of the list behind the values.
    /// </summary>
    public void SetColors(Color textColor, Color highlightedColor, Color normalColor, Color selectedColor, Color listBackgroundColor)
    {
        TextColor = textColor;
        HighlightedColor = highlightedColor;
        NormalColor = normalColor;
        SelectedColor = selectedColor;
        ListBackground.color = listBackgroundColor;
        ApplyColors();
    }

    private void ApplyColors()
    {
        Button.SetColor(TextColor);
        Button.HighlightColor = HighlightedColor;
        Button.BackColor = NormalColor;

        if (List.activeSelf)
        {
            RefreshOptions();
        }
    }

    private void ShowValue()
    {
        Button.Text = _Value >= 0 && _Value < Values.Count ? Values[_Value] : string.Empty;
        ApplyColors();
    }

    private void OpenList()
    {
        List.SetActive(true);
        RefreshOptions();
    }

    /// <summary>
    /// Rows take the dropdown's own height, stacked from the top of the list; the current value is
    /// marked with the selected colour.
    /// </summary>
    private void RefreshOptions()
    {
        float rowHeight = ((RectTransform)transform).rect.height;
        ((RectTransform)List.transform).sizeDelta = new Vector2(0f, rowHeight * OptionButtons.Count);

        for (int i = 0; i < OptionButtons.Count; i++)
        {
            TextStyledButtonController option = OptionButtons[i];
            option.Text = Values[i];
            option.SetColor(TextColor);
            option.HighlightColor = HighlightedColor;
            option.BackColor = i == _Value ? SelectedColor : NormalColor;

            RectTransform optionTransform = (RectTransform)option.transform;
            optionTransform.anchorMin = new Vector2(0f, 1f);
            optionTransform.anchorMax = new Vector2(1f, 1f);
            optionTransform.pivot = new Vector2(0.5f, 1f);
            optionTransform.sizeDelta = new Vector2(0f, rowHeight);
            optionTransform.anchoredPosition = new Vector2(0f, -rowHeight * i);
        }
    }

    private void Button_Clicked(object sender, PointerEventData eventData)
    {
        if (List.activeSelf)
        {
            List.SetActive(false);
        }
        else
        {
            OpenList();
        }
    }

    private void Option_Clicked(int index)
    {
        List.SetActive(false);
        Value = index;
        ValueChanged?.Invoke(Values[index]);
    }
}
