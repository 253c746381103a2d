/*
 * Builds a character portrait card from pooled parts: the portrait, a bottom bar showing the
 * character's approval of a contrast character, a column of state icons and a border drawn over
 * everything. Awake creates the parts, InitializeDecoratedPortraitController stores behaviour
 * flags and subscribes to contrast changes, and SetCharacter or Set supplies the character and
 * refreshes. UpdateContents recomputes the bar and rebuilds the state icons, while contrast
 * changes refresh only the bar and only while the card is active. Pool release clears outside
 * subscribers, and OnDestroy returns the portrait and bar to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


internal class DecoratedPortraitController : PooledGalaxyUpdateLinkedBehaviour
{
	/// <summary>
	/// Part rectangles below are given in this 128 by 128 reference space and passed to
	/// SetCustomStretch together with it.
	/// </summary>
	public static readonly UnityEngine.Vector2								RefSize					= new UnityEngine.Vector2 (128f, 128f);
	public static readonly UnityEngine.Rect									RefRect					= new UnityEngine.Rect (0f, 0f, RefSize.x, RefSize.y);
	/// <summary>
	/// A full-width strip 12 units high at y 0.
	/// </summary>
	public static readonly UnityEngine.Rect									BottomBarRefRect		= new UnityEngine.Rect (0f, 0f, RefSize.x, 12f);
	protected static readonly UnityEngine.Vector2							RefStateSize			= new UnityEngine.Vector2 (32f, 32f);
	private static readonly UnityEngine.Rect									StateImageRefRect		= new UnityEngine.Rect (0f, 0f, RefStateSize.x, RefStateSize.y);
	/// <summary>
	/// A 32-wide strip along the right edge, starting at x 96 and spanning the full height.
	/// </summary>
	private static readonly UnityEngine.Rect									StateColumnRefRect		= new UnityEngine.Rect (RefSize.x - RefStateSize.x, 0f, RefStateSize.x, RefSize.y);

	/// <summary>
	/// Shared with the nested StateIcon class for its click error report.
	/// </summary>
	private static log4net.ILog									Log					= log4net.LogManager.GetLogger (typeof (DecoratedPortraitController));



	/// <summary>
	/// LocalContrastCharacter is the contrast passed in by the caller, possibly null;
	/// ResolvedContrastCharacter is what the ContrastedCharacterManager picks from it, recomputed
	/// on each UpdateContrast.
	/// </summary>
	private Telmetra.StarDynasties.Engine.Views.CharacterView							LocalContrastCharacter;
	private Telmetra.StarDynasties.Engine.Views.CharacterView							ResolvedContrastCharacter;
	private bool											IsTooltipped;
	private bool											IsClickable;
	private bool											IsShowingApproval;

	protected Telmetra.StarDynasties.Engine.Views.CharacterView						Character				{ get; private set; }
	/// <summary>
	/// Null means the present; a set time other than the galaxy's current time hides the approval
	/// bar, and the time is passed to the portrait and the state query.
	/// </summary>
	protected Telmetra.StarDynasties.Engine.WorldTime									AtTime					{ get; private set; }



	/// <summary>
	/// Holds icons in pairs, shadow at even index and state at odd index, and only grows; unused
	/// pairs are deactivated rather than destroyed.
	/// </summary>
	private List<StateIcon>									StateImageList			= new List<StateIcon> ();



	public UnityEngine.UI.LayoutElement								LayoutElement			{ get; private set; }
	public EntityDragHandler								DragHandler				{ get; private set; }

	protected PortraitController							Portrait				{ get; private set; }
	protected BarController									BottomBar				{ get; private set; }
	protected UnityEngine.UI.Image											Border					{ get; private set; }
	protected UnityEngine.GameObject										StateColumn				{ get; private set; }

	protected TooltipController								TooltipController		{ get; private set; }


	/// <summary>
	/// Raised with this card as sender when the portrait reports an uncancelled click; cleared on
	/// pool release.
	/// </summary>
	public event Telmetra.StarDynasties.Engine.Memory.DisposableEventHandler<EntityClickedEventArgs>				PortraitClicked;



	protected virtual void Awake ()
	{
		name								= "Character Card";

		// Adds a RectTransform only if none exists, since a GameObject cannot hold two.
		if (gameObject.GetComponent<RectTransform> () == null)
			gameObject.AddComponent<RectTransform> ();

		LayoutElement						= gameObject.AddComponent<LayoutElement> ();
		DragHandler							= gameObject.AddComponent<EntityDragHandler> ();
		TooltipController					= gameObject.AddComponent<TooltipController> ();


		Portrait							= MainManager.GlobalObjectPool.Get <PortraitController> (gameObject);
		Portrait.gameObject.SetCustomStretch								(0f, 0f, 1f, 1f);
		Portrait.PortraitClicked			+= Portrait_PortraitClicked;


		BottomBar							= MainManager.GlobalObjectPool.Get <BarController> (gameObject);
		BottomBar.gameObject.SetCustomStretch								(RefRect, BottomBarRefRect);
		BottomBar.IsShowingBorder			= false;
		BottomBar.PointerEntered			+= BottomBar_PointerEntered;
		BottomBar.PointerExited				+= BottomBar_PointerExited;

		StateColumn							= UIFactory.CreateEmpty ("State Icons", gameObject);
		StateColumn.SetCustomStretch										(RefRect, StateColumnRefRect);

		// Created after the other parts, so as the last sibling it draws on top of them;
		// raycastTarget is turned off below so clicks still reach the portrait.
		Border								= UIFactory.CreateWithComponent<UnityEngine.UI.Image> ("Background Border", gameObject).SetConcise (Telmetra.StarDynasties.Engine.UI.ColorLibrary.UIHighlightedDarker.ToColor (), UIFactory._TooltipBorderSpriteThin, UnityEngine.UI.Image.Type.Sliced);
		Border.gameObject.SetCustomStretch									(0f, 0f, 1f, 1f);
		Border.raycastTarget				= false;
	}


	public void InitializeDecoratedPortraitController (GameManager gameManager, bool isTooltipped = true, bool isClickable = true, bool isHoverSensitive = true, bool isShowingApproval = true, bool isHoverTargetWhenUntooltipped = false)
	{
		if (gameManager == null)
		{
			// Logs the error but does not return, so initialization goes on with the null manager.
			Telmetra.StarDynasties.FrontEnd.Logging.LoggingHelper.ErrorPause (Log, NameAndType + " cannot be initialized with gameManager=null");
		}

		InitializePooledGalaxyUpdateLinkedBehaviour (gameManager);
		DragHandler.InitializeEntityDragHandler (GameManager);

		IsTooltipped						= isTooltipped;
		IsClickable							= isClickable;
		IsShowingApproval					= isShowingApproval;


		// isHoverSensitive and isHoverTargetWhenUntooltipped are only passed on to the portrait,
		// not kept by the card.
		Portrait.InitializePortraitController (gameManager, IsTooltipped, IsClickable, isHoverSensitive, isHoverTargetWhenUntooltipped);
		TooltipController.InitializeTooltipController (gameManager);


		// The card holding this portrait is pooled and initializes it again on reuse.
		GameManager.ContrastedCharacterManager.ContrastedCharacterChanged	-= ContrastedCharacterManager_ContrastedCharacterChanged;
		GameManager.ContrastedCharacterManager.ContrastedCharacterChanged	+= ContrastedCharacterManager_ContrastedCharacterChanged;
	}


	public override void OnPoolRelease ()
	{
		// Drops the previous user's handlers so a reused card does not notify them.
		PortraitClicked						= null;

		DragHandler.ClearSubscribers ();

		base.OnPoolRelease ();
	}


	private void OnDisable ()
	{
	}


	public override void OnDestroy ()
	{
		// The checks cover a card destroyed before it was ever initialized.
		if (GameManager != null && GameManager.ContrastedCharacterManager != null)
		{
			GameManager.ContrastedCharacterManager.ContrastedCharacterChanged	-= ContrastedCharacterManager_ContrastedCharacterChanged;
		}


		if (Portrait != null)
		{
			MainManager.GlobalObjectPool.Release (Portrait);
		}

		if (BottomBar != null)
		{
			// Handlers are detached before the bar goes back to the pool, so its next owner does
			// not call into this card.
			BottomBar.PointerEntered		-= BottomBar_PointerEntered;
			BottomBar.PointerExited			-= BottomBar_PointerExited;
			MainManager.GlobalObjectPool.Release (BottomBar);
		}


		base.OnDestroy ();
	}


	public override void UpdateContents ()
	{
		// A missing or invisible character hides the bar and the state column; the icons inside
		// the column are left as they were.
		if (Character == null  ||  Character.IsVisible == false)
		{
			BottomBar.gameObject.SetActive (false);
			StateColumn.gameObject.SetActive (false);
		}
		else
		{
			UpdateContrast ();
			ShowStates ();
		}
	}


	private void ContrastedCharacterManager_ContrastedCharacterChanged (object sender, ContrastedCharacterChangedEventArgs eventArgs)
	{
		// Inactive cards skip the refresh and keep their old bar state until UpdateContents runs
		// again.
		if (gameObject.activeInHierarchy)
		{
			UpdateContrast ();
		}
	}


	public void SetCharacter (Telmetra.StarDynasties.Engine.Views.CharacterView character, Telmetra.StarDynasties.Engine.WorldTime atTime = null, Telmetra.StarDynasties.Engine.Views.CharacterView contrastCharacter = null)
	{
		Character							= character;
		AtTime								= atTime;
		LocalContrastCharacter				= contrastCharacter;


		// The object name includes the character's ToString, which shows it in the Unity
		// hierarchy.
		if (Character == null)
			name							= "Character Card";
		else
			name							= "Character Card (" + Character + ")";


		DragHandler.Set (Character);
		Portrait.SetPortrait				(Character, atTime);

		UpdateContents ();
	}


	/// <summary>
	/// Same as SetCharacter, with the contrast character ahead of the time.
	/// </summary>
	public void Set (Telmetra.StarDynasties.Engine.Views.CharacterView character, Telmetra.StarDynasties.Engine.Views.CharacterView contrastCharacter, Telmetra.StarDynasties.Engine.WorldTime atTime = null)
	{
		SetCharacter		(character, atTime, contrastCharacter);
	}


	private void BottomBar_PointerEntered (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
	}

	private void BottomBar_PointerExited (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
	}


	private void Portrait_PortraitClicked (object sender, EntityClickedEventArgs eventArgs)
	{
		// Cancelled clicks stop here and are not forwarded.
		if (eventArgs.CancelRequested == false  &&  PortraitClicked != null)
			PortraitClicked (this, eventArgs);
	}


	private void UpdateContrast ()
	{
		// Resolved even when the bar ends up hidden, so the field always holds the latest result.
		ResolvedContrastCharacter						= GameManager.ContrastedCharacterManager.DetermineLocalContrast (Character, LocalContrastCharacter);


		// Since && binds tighter than ||, the time test hides the bar only when AtTime is set and
		// differs from the current time. The bar is also hidden with no character, approval turned
		// off, no contrast, an invisible character or no relationship between the two.
		if (Character == null  ||
			IsShowingApproval == false  ||
			ResolvedContrastCharacter == null  ||
			AtTime != null  &&  AtTime != GameManager.Game.GalaxyView.CurrentTime  ||
			Character.IsVisible == false  ||  (Character.RelationshipTo (ResolvedContrastCharacter) == null))
		{
			BottomBar.gameObject.SetActive (false);
		}
		else
		{
			BottomBar.gameObject.SetActive (true);
			BottomBar.Value									= Character.ApprovalTo (ResolvedContrastCharacter);
		}
	}


	private void ShowStates ()
	{
		// Each state gets two icons, a shadow and the state itself, so state i uses list entries
		// 2i and 2i+1.
		List<Telmetra.StarDynasties.Engine.Text.ITextElement>		stateList					= Character.GetImportantStates (AtTime).ToList ();
		StateColumn.SetActive (stateList.Count > 0);


		for (int i = 0; i < stateList.Count; i++)
		{
			// True only when the pair for state i is missing; both icons are then created
			// together, which keeps the even/odd pairing.
			if (StateImageList.Count < (i * 2 + 1))
			{
				UnityEngine.GameObject		shadowObject		= UIFactory.CreateEmpty ("State Shadow", StateColumn);
				StateImageList.Add (shadowObject.AddComponent <StateIcon> ());

				UnityEngine.GameObject		stateObject			= UIFactory.CreateEmpty ("State", StateColumn);
				StateImageList.Add (stateObject.AddComponent <StateIcon> ());
			}



			// Reinitialized on every pass so reused icons pick up the current GameManager and
			// tooltip controller.
			StateImageList[i * 2].InitializeEntityStateIcon (GameManager, TooltipController);
			StateImageList[i * 2 + 1].InitializeEntityStateIcon (GameManager, TooltipController);


			float						posY;
			// Up to three states are stacked 32 apart at 96, 64 and 32. With more, they are spread
			// evenly from 96 down to 2: for five states the step is 94 / 4 = 23.5, giving 96,
			// 72.5, 49, 25.5 and 2, so icons overlap.
			if (stateList.Count <= 3)
			{
				posY						= StateColumnRefRect.height - (i + 1) * StateImageRefRect.height;
			}
			else
			{
				posY						= StateColumnRefRect.height - StateImageRefRect.height - i * (StateColumnRefRect.height - StateImageRefRect.height - 2f) / (stateList.Count - 1);
			}

			// The shadow is offset from its state icon by 2 units in x and in y.
			StateImageList[i * 2].gameObject.SetCustomStretch					(StateColumnRefRect, new UnityEngine.Rect (2f, posY, StateImageRefRect.width, StateImageRefRect.height));
			StateImageList[i * 2 + 1].gameObject.SetCustomStretch				(StateColumnRefRect, new UnityEngine.Rect (0f, posY - 2f, StateImageRefRect.width, StateImageRefRect.height));


			StateImageList[i * 2].gameObject.SetActive			(true);
			StateImageList[i * 2].SetEntityState		(stateList[i], true);

			StateImageList[i * 2 + 1].gameObject.SetActive		(true);
			StateImageList[i * 2 + 1].SetEntityState	(stateList[i], false);
		}


		// Entries past the last used pair are hidden, not removed, for reuse when more states
		// appear.
		for (int i = stateList.Count * 2; i < StateImageList.Count; i++)
		{
			StateImageList[i].gameObject.SetActive				(false);
		}
	}


	/// <summary>
	/// One icon for one state, either the darkened shadow or the state itself, with a tooltip and
	/// click forwarding.
	/// </summary>
	private class StateIcon : ExtendedBehaviour, IPointerClickHandler
	{
		private GameManager					GameManager;
		private TooltipController			TooltipController;

		private UnityEngine.UI.Image					Image;

		private bool						IsShadow;
		private Telmetra.StarDynasties.Engine.Text.ITextElement							EntityState;


		private void Awake ()
		{
			name						= "Entity State";

			Image						= gameObject.AddComponent <UnityEngine.UI.Image> ();

			// SetEntityState skips drawing while Image is null, which happens when it runs before
			// Awake, for example on an inactive object whose Awake is deferred; this block then
			// applies the stored state.
			if (EntityState != null  &&  TooltipController != null)
			{
				Image.SetConcise			(EntityState.Image);
				if (IsShadow)
					Image.color				= new Color (0f, 0f, 0f, 0.75f);

				TooltipController.SetTooltipText	(gameObject, EntityState.SubText, false);
			}
		}


		public void InitializeEntityStateIcon (GameManager gameManager, TooltipController tooltipController)
		{
			GameManager					= gameManager;
			TooltipController			= tooltipController;
		}


		void IPointerClickHandler.OnPointerClick (UnityEngine.EventSystems.PointerEventData eventData)
		{
			// States without a context object ignore clicks.
			if (EntityState != null  &&  EntityState.ContextObject != null)
			{
				try
				{
					GameManager.EntityViewManager.HandleClick (EntityState.ContextObject, eventData);
				}
				catch (NullReferenceException)
				{
					// Builds the name chain from this icon up to the root for the log, then
					// rethrows with the original stack trace.
					string gameObjectChain	= "this gameObject chain to root: " + gameObject.name;
					UnityEngine.GameObject	parentObject	= gameObject.GetParent ();
					while (parentObject != null)
					{
						gameObjectChain		+= "->" + parentObject.name;
						parentObject		= parentObject.GetParent ();
					}
					Log.Error ("NullReferenceException when passing click to GameManager.EntityViewManager, " + gameObjectChain);

					throw;
				}
			}
		}


		public void SetEntityState (Telmetra.StarDynasties.Engine.Text.ITextElement entityState, bool isShadow)
		{
			EntityState					= entityState;
			IsShadow					= isShadow;

			if (Image != null)
			{
				Image.SetConcise			(EntityState.Image);
				if (IsShadow)
					Image.color				= new Color (0f, 0f, 0f, 0.75f);

				TooltipController.SetTooltipText	(gameObject, EntityState.SubText, false);
			}
		}
	}
}
