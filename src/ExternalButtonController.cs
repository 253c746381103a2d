/*
 * Exposes a TextStyledButtonController through the IButtonController interface. Awake adds the
 * button to the same game object and listens to its clicks. Text and enabled state are passed
 * through to it. ShowEnabled can be called from any thread, because off the front-end thread it
 * queues the change on MainManager.ActionQueue.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Rect = UnityEngine.Rect;
using log4net;

internal class ExternalButtonController : ControlController<IButtonSubController>, IButtonController
{
    /// <summary>
    /// The button contained in this external controller subclass.
    /// </summary>
    private TextStyledButtonController Button;
    
    #region Constructors

    public ExternalButtonController() : base() { }

    #endregion

    #region Monobehaviour Methods

    private void Awake()
    {
        // The button is added as a component of this object, not as a child, so it shares this
        // object's rect.
        Button = gameObject.AddComponent<TextStyledButtonController>();

        Button.Clicked += Button_Clicked;
    }

    #endregion

    #region Public Methods

    public void InitializeExternalButtonController(GameManager gameManager, IButtonSubController subController, Rect targetRect)
    {
        InitializeControlController(gameManager, subController, targetRect);
    }

    public void Set(string text)
    {
        Button.Text = text;
    }

    public void Set(Telmetra.StarDynasties.Engine.Text.LazyText text)
    {
        Button.LazyText = text;
    }

    #endregion

    public void ShowEnabled(bool enabled)
    {
        // Only the front-end thread touches the button directly, and any other thread defers the
        // change.
        if (Thread.CurrentThread == MainManager.FrontEndThread)
        {
            Button.IsButtonEnabled = enabled;
        }
        else
        {
            MainManager.ActionQueue.Add(() =>
            {
                Button.IsButtonEnabled = enabled;
            });
        }
    }

    #region Button Implementations

    /// <summary>
    /// This override replaces the base class's click accessors, so clicks come only from the inner
    /// button and no PointerClickHandler is added.
    /// </summary>
    public override event EventHandler<PointerData> Clicked;

    private void Button_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Clicked != null)
        {
            // The sender is whatever the inner button passed, not the subcontroller as in the base
            // class.
            Clicked(sender, eventData.ToPointerData());
        }
    }

    #endregion
}
