// Stand-in for UnityEngine.UI controls (Selectable, Button, Toggle, Slider, Scrollbar, ColorBlock): they keep their state and raise their events on change or click.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Host;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color disabledColor { get; set; }

        public float colorMultiplier { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Starts with every color and the multiplier at zero, where a Unity Selectable starts from
        /// ColorBlock.defaultColorBlock; nothing here tints targetGraphic from it.
        /// </summary>
        public ColorBlock colors { get; set; }

        public Graphic targetGraphic { get; set; }

        /// <summary>Nothing reads the selection, so none is kept.</summary>
        public virtual void Select()
        {
        }

        /// <summary>interactable, and no CanvasGroup above forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            return interactable && UIQueries.GroupsAllowInteraction(gameObject);
        }
    }

    /// <summary>
    /// Has no onClick event and ignores clicks, unlike Unity's Button.
    /// </summary>
    public class Button : Selectable
    {
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool IsOnValue;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get { return IsOnValue; }
            set
            {
                if (IsOnValue != value)
                {
                    IsOnValue = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            IsOnValue = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>A horizontal slider: a press or drag sets the value from the pointer's place across it, as in Unity.</summary>
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float MinValueField;
        private float MaxValueField = 1;
        private bool WholeNumbersField;
        private float ValueField;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return MinValueField; }
            set { MinValueField = value; Set(ValueField); }
        }

        public float maxValue
        {
            get { return MaxValueField; }
            set { MaxValueField = value; Set(ValueField); }
        }

        public bool wholeNumbers
        {
            get { return WholeNumbersField; }
            set { WholeNumbersField = value; Set(ValueField); }
        }

        /// <summary>Clamped to the range (and rounded for whole numbers); raises onValueChanged when it changes.</summary>
        public float value
        {
            get { return ValueField; }
            set { Set(value); }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        private void UpdateDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }

            Vector3[] corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            float width = corners[2].x - corners[0].x;

            if (width > 0)
            {
                // Maps the screen point straight onto the world corners of the whole rect, left to
                // right; Unity converts the point through the event's camera and measures it along
                // the handle area in the slider's direction.
                value = Mathf.Lerp(MinValueField, MaxValueField, (eventData.position.x - corners[0].x) / width);
            }
        }

        private void Set(float input)
        {
            float clamped = Math.Max(Math.Min(MinValueField, MaxValueField), Math.Min(Math.Max(MinValueField, MaxValueField), input));

            if (WholeNumbersField)
            {
                clamped = (float)Math.Round(clamped);
            }

            if (clamped != ValueField)
            {
                ValueField = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    /// <summary>
    /// Keeps no value or size, unlike Unity's Scrollbar.
    /// </summary>
    public class Scrollbar : Selectable
    {
    }
}
