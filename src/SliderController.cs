/*
 * Wraps the Slider from the "UI/Slider" prefab, exposing its range and value. Its changes are
 * re-raised as ValueChanged, with this controller as the sender. SetValueSilently sets the flag,
 * assigns Value and clears the flag, so OnValueChanged skips the event for that one assignment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class encapsulates a UnityEngine slider object.
/// </summary>
internal class SliderController : ExtendedBehaviour {
  public delegate void ValueChangedEventHandler(object sender, float value);

  public static readonly Vector2 DefaultSize = new Vector2(160.0f, 20.0f);

  private Slider Slider;

  public LayoutElement LayoutElement { get; private set; }

  public bool WholeNumbers { get => Slider.wholeNumbers; set => Slider.wholeNumbers = value; }

  public float MaxValue { get => Slider.maxValue; set => Slider.maxValue = value; }

  public float MinValue { get => Slider.minValue; set => Slider.minValue = value; }

  public float Value { get => Slider.value; set => Slider.value = value; }

  private bool IsSettingValueSilently;

  public event Action<object, float> ValueChanged;

  public static SliderController Create(GameObject parent = null) {
    var slider = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Slider"), parent == null ? null : parent.transform);
    var sliderController = slider.AddComponent<SliderController>();
    return sliderController;
  }

  private void Awake() {
    Slider = gameObject.GetComponent<Slider>();
    var rectTransform = (RectTransform)transform.transform;
    LayoutElement = gameObject.AddComponent<LayoutElement>();
    // The layout element is given the prefab's current rect width and height.
    LayoutElement.SetConcise(rectTransform.rect.width, rectTransform.rect.height);
    Slider.onValueChanged.AddListener(OnValueChanged);
    IsSettingValueSilently = false;
  }

  public void SetValueSilently(float value) {
    IsSettingValueSilently = true;
    Value = value;
    IsSettingValueSilently = false;
  }

  private void OnValueChanged(float value) {
    // The event is raised only when there is a subscriber and the change did not come from
    // SetValueSilently. Assigning an unchanged value does not fire Slider.onValueChanged at all.
    if (ValueChanged != null && !IsSettingValueSilently) {
      ValueChanged(this, value);
    }
  }
}
