/*
 * Shows a hover tooltip near the mouse after a delay. Each Show overload hides the current tooltip
 * and stores a factory and a start time; Update calls the factory once the delay has passed and
 * the simulation state is readable, moves the result onto the tooltip canvas and repositions it
 * every frame. SetTooltip and SetTooltipText attach to a target a pointer-enter handler that calls
 * Show and a shared pointer-exit handler that calls Hide. An InitializeTooltipController overload
 * has to run before a tooltip can appear, since Update parents it to the stored canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

class TooltipController : ExtendedBehaviour
{
	/// <summary>
	/// Whether it is appropriate to show the tooltip during an uninitialized state (such as when a new game is starting).
	/// </summary>
	public bool AllowUnsafeTriggers;

	/// <summary>
	/// Whether this tooltip is always there, like a sidebar.
	/// </summary>
	public bool IsTooltipPermanent = false;

	/// <summary>
	/// Target whose text tooltip is currently shown, letting a later SetTooltipText for the same
	/// target update the visible text in place; Hide clears it.
	/// </summary>
	private GameObject GameObjectTriggeredTextTooltip = null;
	private GameManager GameManager;
	private GameObject CanvasGameObject;
	private Func<ExtendedBehaviour> GetTooltip;
	private bool ShowIfUnsafe;
	private ExtendedBehaviour PreparedTooltip;
	private ExtendedBehaviour Tooltip;
	/// <summary>
	/// Time of the last Show; float.MaxValue keeps Update from creating a tooltip.
	/// </summary>
	private float ShowTime;
	private float TooltipScale;

	public float TooltipDelayTime { get; set; }

	private RectTransform TooltipRectTransform
	{
		get { return (RectTransform) Tooltip.transform; }
	}

	private void Awake()
	{
		ShowTime = float.MaxValue;
		TooltipDelayTime = UIFactory._TooltipDelayTime;
	}

	private void InitializeTooltipController(GameManager gameManager, GameObject canvasGameObject)
	{
		CanvasGameObject = canvasGameObject;
		this.GameManager = gameManager;
		if (CanvasGameObject == null) throw new ArgumentNullException("canvasGameObject");
	}

	public void InitializeTooltipController(GameManager gameManager)
	{
		InitializeTooltipController(gameManager, gameManager.TooltipCanvas);
	}

	public void InitializeTooltipController(GameObject canvasGameObject)
	{
		// Without a GameManager, Update skips the CanReadState check and the tooltips built here
		// are initialized with null.
		InitializeTooltipController(null, canvasGameObject);
	}

	private void Update()
	{
		// Tooltip being null means the factory runs once per Show; if it returns null, as
		// CreateTooltip does when the data is locked, every later frame tries again until Hide.
		if (GetTooltip != null && Tooltip == null && Time.time > ShowTime + TooltipDelayTime)
		{
			// The tooltip is built only if unsafe triggers are allowed by the field or by Show,
			// there is no GameManager, or its state can be read now.
			if (AllowUnsafeTriggers || ShowIfUnsafe || this.GameManager == null || this.GameManager.CanReadState)
			{
				Tooltip = GetTooltip();
				if (Tooltip != null)
				{
					// Reparenting with worldPositionStays can alter the local scale, so the
					// factory's x scale is put back on both axes.
					float s = Tooltip.transform.localScale.x;
					Tooltip.transform.SetParent(CanvasGameObject.transform, true);
					Tooltip.transform.localScale = new Vector3(s, s, 1);
				}
			}
		}

		if (Tooltip != null)
		{
			// Coordinates are scaled units from the top left, y negative downward. X is mouse x
			// plus the offset, capped so the right edge stays on screen; y is mouse height minus
			// screen height plus the offset, floored so the bottom stays on screen. With scale 1,
			// zero offset, screen height 1080 and a 200-high tooltip, mouse y 1000 gives -80,
			// while 100 gives -980, raised to -880.
			UIFactory.SetPositionFromTopLeft(Tooltip.gameObject,
				Math.Min(Input.mousePosition.x / MainManager.UIScaleManager.ScaleMultiplier + UIFactory._OffsetFromMousePosition.x, MainManager.UIScaleManager.ScaledScreenWidth - TooltipRectTransform.rect.width),
				Math.Max(Input.mousePosition.y / MainManager.UIScaleManager.ScaleMultiplier - MainManager.UIScaleManager.ScaledScreenHeight + UIFactory._OffsetFromMousePosition.y, -MainManager.UIScaleManager.ScaledScreenHeight + TooltipRectTransform.rect.height));
		}
	}

	private void OnDisable()
	{
		Hide();
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		if (!hasFocus) Hide();
	}

	public void Hide()
	{
		GameObjectTriggeredTextTooltip = null;
		if (Tooltip != null)
		{
			// Pooled tooltips go back to the global pool; anything else is destroyed.
			if (MainManager.GlobalObjectPool.IsUsedPooledObject(Tooltip))
				MainManager.GlobalObjectPool.Release(Tooltip as PooledBehaviour);
			else
				Destroy(Tooltip.gameObject);
		}
		Tooltip = null;
		// Resetting ShowTime stops Update from rebuilding the tooltip even though GetTooltip stays
		// set.
		ShowTime = float.MaxValue;
	}

	public void Show(Func<ExtendedBehaviour> getTooltip, bool showIfUnsafe = false)
	{
		Hide();
		GetTooltip = getTooltip;
		ShowIfUnsafe = showIfUnsafe;
		ShowTime = Time.time;
	}

	public void Show(ViewBase entityView)
	{
		Show(() => CreateTooltip(entityView));
	}

	public void Show(LazyText title, LazyText description, bool canClickToExpand = false)
	{
		// If both texts are null or empty nothing happens, and any current tooltip stays up.
		if ((title != null && !title.IsEmpty) || (description != null && !description.IsEmpty))
			Show(() =>
			{
				RevisedTextTooltip textTooltip = MainManager.GlobalObjectPool.Get<RevisedTextTooltip>();
				textTooltip.InitializeRevisedTextTooltip(GameManager);
				textTooltip.SetText(title, description, canClickToExpand);
				return textTooltip;
			});
	}

	public void Show(LazyText description, bool canClickToExpand = false)
	{
		if (description != null && !description.IsEmpty)
			Show(() =>
			{
				RevisedTextTooltip textTooltip = MainManager.GlobalObjectPool.Get<RevisedTextTooltip>();
				textTooltip.InitializeRevisedTextTooltip(GameManager);
				textTooltip.SetText(null, description, canClickToExpand);
				return textTooltip;
			});
	}

	public void Show(IDelayedText text, bool canClickToExpand = false)
	{
		if (text != null)
		{
			// Generation starts now, so it can proceed during the delay before the tooltip is
			// built.
			text.GenerateAsync();
			Show(() =>
			{
				DelayedTextTooltip textTooltip = MainManager.GlobalObjectPool.Get<DelayedTextTooltip>();
				textTooltip.InitializeDelayedTextTooltip(GameManager);
				textTooltip.SetText(text, canClickToExpand);
				return textTooltip;
			});
		}
	}

	public void Show(string title, string description)
	{
		Show(LazyText.Get(title), LazyText.Get(description));
	}

	public void Show(string description)
	{
		Show(LazyText.Get(description));
	}

	public void SetTooltip(GameObject target, Func<ExtendedBehaviour> createTooltipCallback)
	{
		ReplaceTooltip(target, (o, e) => Show(createTooltipCallback));
	}

	public void SetTooltip(GameObject target, ViewBase entityView)
	{
		SetTooltip(target, () => CreateTooltip(entityView));
	}

	public void SetTooltipText(GameObject target, string title, string text)
	{
		ReplaceTooltip(target, (o, e) =>
		{
			Show(title, text);
			GameObjectTriggeredTextTooltip = target;
		});
	}

	public void SetTooltipText(GameObject target, string text)
	{
		ReplaceTooltip(target, (o, e) =>
		{
			Show(text);
			GameObjectTriggeredTextTooltip = target;
		});
	}

	public void SetTooltipText(GameObject target, LazyText text, bool canClickToExpand = false)
	{
		// If this target's text tooltip is on screen, its text is replaced right away instead of
		// waiting for the next hover.
		if (GameObjectTriggeredTextTooltip == target && Tooltip as RevisedTextTooltip != null)
		{
			(Tooltip as RevisedTextTooltip).SetText(null, text, canClickToExpand);
		}
		ReplaceTooltip(target, (o, e) =>
		{
			Show(text, canClickToExpand);
			GameObjectTriggeredTextTooltip = target;
		});
	}

	public void SetDelayedTooltipText(GameObject target, IDelayedText text, bool canClickToExpand = false)
	{
		if (GameObjectTriggeredTextTooltip == target && Tooltip as DelayedTextTooltip != null)
		{
			(Tooltip as DelayedTextTooltip).SetText(text, canClickToExpand);
		}
		ReplaceTooltip(target, (o, e) =>
		{
			Show(text, canClickToExpand);
			GameObjectTriggeredTextTooltip = target;
		});
	}

	public void SetTooltipText(GameObject target, Func<LazyText> textGenerator, bool canClickToExpand = false)
	{
		// The generator runs now for a visible tooltip and again on each later hover, so the shown
		// text is current at hover time.
		if (GameObjectTriggeredTextTooltip == target && Tooltip as RevisedTextTooltip != null)
		{
			(Tooltip as RevisedTextTooltip).SetText(null, textGenerator(), canClickToExpand);
		}
		ReplaceTooltip(target, (o, e) =>
		{
			Show(textGenerator(), canClickToExpand);
			GameObjectTriggeredTextTooltip = target;
		});
	}

	/// <summary>
	/// Only handlers this controller registered through ReplaceTooltip are removed; the dictionary
	/// entry stays and is overwritten by the next ReplaceTooltip.
	/// </summary>
	public void ClearTooltip(GameObject target)
	{
		if (PointerEnterHandlers.ContainsKey(target))
		{
			target.GetAddComponent<PointerEnterHandler>().PointerEntered -= PointerEnterHandlers[target];
			target.GetAddComponent<PointerExitHandler>().PointerExited -= PointerExited;
		}
	}

	/// <summary>
	/// Holds each target's enter delegate, because a lambda can only be unsubscribed with the same
	/// delegate instance.
	/// </summary>
	private Dictionary<GameObject, PointerEventHandler> PointerEnterHandlers = new Dictionary<GameObject, PointerEventHandler>();

	private void ReplaceTooltip(GameObject target, PointerEventHandler pointerEnteredEventHandler)
	{
		// Clearing first keeps at most one enter and one exit subscription from this controller on
		// a target.
		ClearTooltip(target);
		PointerEnterHandlers[target] = pointerEnteredEventHandler;
		target.GetAddComponent<PointerEnterHandler>().PointerEntered += pointerEnteredEventHandler;
		target.GetAddComponent<PointerExitHandler>().PointerExited += PointerExited;
	}

	private void PointerExited(object sender, PointerEventData e)
	{
		Hide();
	}

	/// <summary>
	/// Picks a pooled tooltip by the view's runtime type; a LockedSimulationDataException while
	/// filling it releases it and yields null, which Update retries next frame.
	/// </summary>
	private ExtendedBehaviour CreateTooltip(ViewBase entityView)
	{
		CharacterView characterView = entityView as CharacterView;
		if (characterView != null)
		{
			RevisedCharacterTooltipController revisedCharacterTooltipController = MainManager.GlobalObjectPool.Get<RevisedCharacterTooltipController>();
			try
			{
				revisedCharacterTooltipController.InitializeRevisedCharacterTooltip(GameManager);
				revisedCharacterTooltipController.Set(characterView);
			}
			catch (LockedSimulationDataException)
			{
				MainManager.GlobalObjectPool.Release(revisedCharacterTooltipController);
				revisedCharacterTooltipController = null;
			}
			return revisedCharacterTooltipController;
		}

		HouseView houseView = entityView as HouseView;
		if (houseView != null)
		{
			DomainTooltipController domainTooltipController = MainManager.GlobalObjectPool.Get<DomainTooltipController>();
			try
			{
				domainTooltipController.InitializeDomainTooltipController(GameManager);
				domainTooltipController.Set(houseView);
			}
			catch (LockedSimulationDataException)
			{
				MainManager.GlobalObjectPool.Release(domainTooltipController);
				domainTooltipController = null;
			}
			return domainTooltipController;
		}

		StarSystemView starSystemView = entityView as StarSystemView;
		if (starSystemView != null)
		{
			RevisedStarSystemTooltipController revisedStarSystemTooltipController = MainManager.GlobalObjectPool.Get<RevisedStarSystemTooltipController>();
			try
			{
				revisedStarSystemTooltipController.InitializeRevisedStarSystemTooltipController(GameManager);
				revisedStarSystemTooltipController.Set(starSystemView);
			}
			catch (LockedSimulationDataException)
			{
				MainManager.GlobalObjectPool.Release(revisedStarSystemTooltipController);
				revisedStarSystemTooltipController = null;
			}
			return revisedStarSystemTooltipController;
		}

		FactionView factionView = entityView as FactionView;
		if (factionView != null)
		{
			// A living faction shows its leading house's tooltip; a dead one gets its own tooltip
			// type.
			if (!factionView.IsDead)
			{
				return CreateTooltip(factionView.LeadingHouse);
			}
			else
			{
				DeadFactionTooltipController deadFactionTooltipController = MainManager.GlobalObjectPool.Get<DeadFactionTooltipController>();
				try
				{
					deadFactionTooltipController.InitializeDeadFactionTooltipController(GameManager);
					deadFactionTooltipController.Set(factionView);
				}
				catch (LockedSimulationDataException)
				{
					MainManager.GlobalObjectPool.Release(deadFactionTooltipController);
					deadFactionTooltipController = null;
				}
				return deadFactionTooltipController;
			}
		}
		
		Telmetra.StarDynasties.Engine.Views.Views.LeagueView leagueView = entityView as Telmetra.StarDynasties.Engine.Views.Views.LeagueView;
		if (leagueView != null)
		{
			// A league shows its archon house's tooltip.
			return CreateTooltip(leagueView.ArchonHouse);
		}

		return null;
	}
}
