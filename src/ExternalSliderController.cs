/*
 * Wraps a SliderController that Awake creates under this game object, passes its range, value and
 * whole-number setting straight through, and keeps it the same size as the wrapper. ValueChanged
 * keeps its own handler list. The first add subscribes once to the inner slider, and each inner
 * change is turned into one SliderValueChangedEventArgs and sent to every listed handler in order.
 */
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;
using Rect = UnityEngine.Rect;

internal class ExternalSliderController : ControlController<ISliderSubController>, ISliderController
{
    private SliderController SliderController;

    /// <summary>
    /// Stays null until the first ValueChanged subscription, and that same step hooks up the inner
    /// slider event.
    /// </summary>
    private List<EventHandler<SliderValueChangedEventArgs>> HandlerList;

    public ExternalSliderController() : base() { }

    #region Monobehaviour Methods

    public override Telmetra.StarDynasties.Engine.UI.UIRect Rect
    {
        get
        {
            return base.Rect;
        }
        set
        {
            base.Rect = value;
            UIFactory.SetPositionInFixedParent(SliderController.gameObject, new Rect(0, 0, value.Width, value.Height));
        }
    }

    void Awake()
    {
        name = "Slider Controller Wrapper (Uninitialized)";
        // Inside this class the name SliderController means the field, so global:: is needed to
        // reach the type's Create method.
        SliderController = global::SliderController.Create(gameObject);
    }

    public void InitializeExternalSliderController(GameManager gameManager, ISliderSubController subController, Rect targetRect)
    {
        base.InitializeControlController(gameManager, subController, targetRect);
        // The inner slider gets the target's size at the local origin so it fills the wrapper.
        UIFactory.SetPositionInFixedParent(SliderController.gameObject, new Rect(0, 0, targetRect.width, targetRect.height));
        name = "Slider Controller Wrapper (Initialized)";
    }
    #endregion

    #region ISliderController Implementation

    public bool WholeNumbers
    {
        get
        {
            return SliderController.WholeNumbers;
        }
        set
        {
            SliderController.WholeNumbers = value;
        }
    }

    public float MaxValue
    {
        get
        {
            return SliderController.MaxValue;
        }
        set
        {
            SliderController.MaxValue = value;
        }
    }

    public float MinValue
    {
        get
        {
            return SliderController.MinValue;
        }
        set
        {
            SliderController.MinValue = value;
        }
    }

    public float Value
    {
        get
        {
            return SliderController.Value;
        }
        set
        {
            SliderController.Value = value;
        }
    }

    public event EventHandler<SliderValueChangedEventArgs> ValueChanged
    {
        add
        {
            if (HandlerList == null)
            {
                HandlerList = new List<EventHandler<SliderValueChangedEventArgs>>();
                // The inner subscription is made only once, when the list is created, so later
                // adds do not stack up extra listeners.
                SliderController.ValueChanged += SliderController_ValueChanged;
            }

            HandlerList.Add(value);
        }
        remove
        {
            if (HandlerList != null)
            {
                // Removal only edits the list, so the inner subscription stays in place even when
                // the list is empty.
                HandlerList.Remove(value);
            }
        }
    }

    void SliderController_ValueChanged(object sender, float value)
    {
        // One args object is shared by all handlers for this change.
        SliderValueChangedEventArgs eventArgs = new SliderValueChangedEventArgs(value);

        for (int i = 0; i < HandlerList.Count; i++)
        {
            // Handlers get this wrapper as sender and are called in the order they were added.
            HandlerList[i](this, eventArgs);
        }
    }
    #endregion
}
