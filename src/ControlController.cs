/*
 * Wraps a Unity game object so that outside code can treat it as a control tied to a subcontroller
 * of type TSubController. InitializeControlController stores the game manager and subcontroller,
 * and the second overload also places the object inside its fixed parent. Size and Rect read the
 * RectTransform, and setting Rect moves the object through the same UIFactory placement helper.
 * Each pointer event adder wraps the caller's handler in a PointerEventHandler, records the pair
 * in a per-event dictionary so the remover can find it, and attaches the wrapper to a pointer
 * component on the game object. Release destroys the game object.
 */
using log4net;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for the External*Controller wrappers; subclasses add the inner Unity component in Awake and
/// call InitializeControlController from their own initializer.
/// </summary>
internal class ControlController<TSubController> : ExtendedBehaviour, IControlController where TSubController : IControlSubController
{
    /// <summary>
    /// A mapping of handlers passed in to the event to what we're actually handlng it with.
    /// </summary>
    private Dictionary<EventHandler<PointerData>, PointerEventHandler> HandlerMap;

    /// <summary>
    /// The same mapping for the PointerEntered event.
    /// </summary>
    private Dictionary<EventHandler<PointerData>, PointerEventHandler> EnterHandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();

    /// <summary>
    /// The same mapping for the PointerExited event.
    /// </summary>
    private Dictionary<EventHandler<PointerData>, PointerEventHandler> ExitHandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();

    #region Constructors

    public ControlController() : base() { }

    #endregion

    #region Protected Helper Methods

    /// <summary>
    /// Stays null until InitializeControlController runs, so subclasses must initialize before
    /// using it.
    /// </summary>
    protected GameManager GameManager { get; private set; }

    protected TSubController SubController { get; private set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initialize this ControlController with the specified game manager and subcontroller.
    /// </summary>
    /// <param name="gameManager"></param>
    /// <param name="subController"></param>
    public void InitializeControlController(GameManager gameManager, TSubController subController)
    {
        // These assignments do no checks, so calling this again replaces the manager and
        // subcontroller that the event wrappers read at call time.
        GameManager = gameManager;
        SubController = subController;
    }

    /// <summary>
    /// Initialize this ControlController with the specified game manager and subcontroller, and put it at the
    /// specified rect.
    /// </summary>
    /// <param name="gameManager"></param>
    /// <param name="subController"></param>
    public void InitializeControlController(GameManager gameManager, TSubController subController, Rect targetRect)
    {
        // State is set before positioning, so anything the placement triggers already sees the new
        // subcontroller.
        InitializeControlController(gameManager, subController);
        UIFactory.SetPositionInFixedParent(gameObject, targetRect);
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Destroying the game object also destroys every child the subclasses created under it.
    /// </summary>
    public virtual void Release()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
    #endregion

    #region IControlController Implementation

    public virtual UISize Size
    {
        get
        {
            // The "as" cast gives null if the object has no RectTransform, so this needs a UI
            // object.
            RectTransform transform = base.transform as RectTransform;

            return new UISize(transform.rect.width, transform.rect.height);
        }
    }

    public virtual Telmetra.StarDynasties.Engine.UI.UIRect Rect
    {
        get
        {
            // Reports the RectTransform's own rect, while the setter below goes through UIFactory
            // positioning instead of writing the rect directly.
            return (base.transform as RectTransform).rect.ToUIRect();
        }
        set
        {
            UIFactory.SetPositionInFixedParent(gameObject, value.ToRect());
        }
    }

    public virtual event EventHandler<PointerData> Clicked
    {
        add
        {
            if (HandlerMap == null)
            {
                HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();
            }

            // Subscribers receive the subcontroller as sender instead of the Unity component,
            // along with the converted pointer data.
            PointerEventHandler handler = (o, e) =>
                {
                    value(SubController, e.ToPointerData());
                };

            // The indexer replaces any earlier entry for the same delegate.
            HandlerMap[value] = handler;

            // The first subscription adds the PointerClickHandler component if the object does not
            // have it yet.
            gameObject.GetAddComponent<PointerClickHandler>().PointerClicked += handler;
        }
        remove
        {
            PointerEventHandler handler;
            // A delegate that was never added is ignored.
            if (HandlerMap.TryGetValue(value, out handler))
            {
                HandlerMap.Remove(value);
                gameObject.GetComponent<PointerClickHandler>().PointerClicked -= handler;
            }
        }
    }

    public event EventHandler<PointerData> PointerEntered
    {
        add
        {
            if (HandlerMap == null)
            {
                HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();
            }

            PointerEventHandler handler = (o, e) =>
                {
                    value(SubController, e.ToPointerData());
                };

            // Entries are kept apart from the click map, so the same delegate can listen to click,
            // enter and exit independently.
            EnterHandlerMap[value] = handler;

            gameObject.GetAddComponent<PointerEnterHandler>().PointerEntered += handler;
        }
        remove
        {
            PointerEventHandler handler;
            if (EnterHandlerMap.TryGetValue(value, out handler))
            {
                EnterHandlerMap.Remove(value);
                gameObject.GetComponent<PointerEnterHandler>().PointerEntered -= handler;
            }
        }
    }

    public event EventHandler<PointerData> PointerExited
    {
        add
        {
            if (HandlerMap == null)
            {
                HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();
            }

            PointerEventHandler handler = (o, e) =>
                {
                    value(SubController, e.ToPointerData());
                };

            ExitHandlerMap[value] = handler;

            gameObject.GetAddComponent<PointerExitHandler>().PointerExited += handler;
        }
        remove
        {
            PointerEventHandler handler;
            if (ExitHandlerMap.TryGetValue(value, out handler))
            {
                ExitHandlerMap.Remove(value);
                gameObject.GetAddComponent<PointerExitHandler>().PointerExited -= handler;
            }
        }
    }

    #endregion
}
