/*
 * Builds and runs an eight-slot quickbar panel. Slot 0 is the contrast slot and holds a character;
 * seven secondary slots hold any entity view. Awake lays out the slots, two connector bars, a flip
 * button and a label. InitializeQuickbarController must follow before use, because labels,
 * tooltips and slot cards need the GameManager. Drops, drags away, Ctrl+right-clicks and Add all
 * end in SetSlot or Contrast, which write each change to UISettings and to the slot view together,
 * and LoadQuickbar reads those settings back.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class QuickbarController : GalaxyUpdateLinkedBehaviour
{
	public static readonly Vector2 PanelSize = new Vector2(400f, 120f);

	public static readonly Vector2 Margin = new Vector2(6f, 10f);

	public static readonly Vector2 Spacing = new Vector2(5f, 10f);

	/// <summary>
	/// With the values above, (120 - 2*10 - 10)/2 = 45, so two 45-unit rows plus margins and the
	/// row gap fill the 120-unit panel height exactly.
	/// </summary>
	private static readonly float SlotHeight =
		(PanelSize.y - Margin.y*2 - Spacing.y)/2;
	
	/// <summary>
	/// Width follows the character card's aspect ratio so a card fits a slot of height 45.
	/// </summary>
	public static readonly Vector2 SlotSize = new Vector2(
		SlotHeight*RevisedCharacterCardController.AspectRatio, SlotHeight);

	/// <summary>
	/// Null when slot 0 is empty or holds an entity that is not a CharacterView.
	/// </summary>
	public CharacterView ContrastedCharacter { get { return SlotList[0].Entity as CharacterView; } }

	private const int NumSecondarySlot = 7;

	public const int NumSlots = 1 + NumSecondarySlot;

	/// <summary>
	/// Index 0 is the contrast slot and indices 1 to 7 are the secondary slots, in the order
	/// AddSlot appends them in Awake.
	/// </summary>
	private List<QuickbarSlotController> SlotList =
		new List<QuickbarSlotController>(NumSlots);

	private TextRenderer ContrastedCharacterTextRenderer;

	private Image ConnectorImageA;

	private Image ConnectorImageB;

	private IconStyledButtonController FlipFocusedContrastedButton;

	private TooltipController TooltipController;

	/// <summary>
	/// Raised by Contrast with the new character, or with null when the contrast slot was cleared.
	/// </summary>
	public event Action<CharacterView> ContrastedCharacterChanged;

	public EntityView this[int i]
	{
		get { return SlotList[i].Entity; }
	}

	private void Awake()
	{
		name = "Quickbar";
		
		gameObject.SetSize(PanelSize);

		TooltipController = gameObject.AddComponent<TooltipController>();
		
		// The contrast slot sits at y = 10 + 45 + 10 = 65, the row that the connectors, flip
		// button and label also use.
		AddSlot(new Vector2(Margin.x, (Margin.y + SlotSize.y + Spacing.y)));
		
		SlotList[0].Card.CardClicked += OnFirstSlotClicked;

		SlotList[0].DragListener.EntityDropped += (e) => OnEntityDropped(0, e);

		SlotList[0].DraggedAway += QuickbarController_DraggedAway;
		
		for (int i = 0; i < NumSecondarySlot; i++)
		{
			// Secondary slot i+1 starts at x = 6 + i*(SlotSize.x + 5) on the y = Margin.y row.
			AddSlot(new Vector2(Margin.x + i*(SlotSize.x + Spacing.x), Margin.y));
			
			SlotList[i + 1].Card.CardClicked += OnSecondarySlotClicked;
			
			// Copy the index into a fresh local, because a C# for-loop variable is shared across
			// iterations; capturing i would make every handler see its final value.
			int slot = i + 1;
			SlotList[i + 1].DragListener.EntityDropped += (e) => OnEntityDropped(slot, e);

			SlotList[i + 1].DraggedAway += QuickbarController_DraggedAway;
		}
		
		var connectorBackgroundTint = ColorLibrary.UIHighlightedDarker.ToColor();

		ConnectorImageA = UIFactory.CreateWithComponent<Image>("Connector", gameObject);
		ConnectorImageA.color = connectorBackgroundTint;
		// Connector A starts at the contrast slot's right edge and spans the gap plus 16
		// card-reference units scaled to slot size. It is inset 8 units at top and bottom.
		var rectA = new Rect(Margin.x + SlotSize.x, Margin.y + SlotSize.y + Spacing.y + 8,
			Spacing.x + 16*SlotSize.x/RevisedCharacterCardController.RefRect.width, SlotSize.y - 16);
		
		ConnectorImageA.gameObject.SetPositionInFixedParent(rectA);
		
		FlipFocusedContrastedButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
		var flipFocusedContrastedButtonRect = new Rect(rectA.xMax, Margin.y + SlotSize.y + Spacing.y, SlotSize.y,
			SlotSize.y);
		
		FlipFocusedContrastedButton.gameObject.SetPositionInFixedParent(flipFocusedContrastedButtonRect);

		FlipFocusedContrastedButton.Icon.sprite = MainManager.ResourceManager.GetImage("verticalflip");
		
		FlipFocusedContrastedButton.Clicked += FlipFocusedContrastedButton_Clicked;
		
		ConnectorImageB = UIFactory.CreateWithComponent<Image>("Connector", gameObject);
		ConnectorImageB.color = connectorBackgroundTint;
		var rectB = new Rect(flipFocusedContrastedButtonRect.xMax, Margin.y + SlotSize.y + Spacing.y + 8,
			Spacing.x + 16*SlotSize.x/RevisedCharacterCardController.RefRect.width, SlotSize.y - 16);
		
		ConnectorImageB.gameObject.SetPositionInFixedParent(rectB);
		
		ContrastedCharacterTextRenderer = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());

		// The label fills the rest of the row, from connector B's end to
		// NumSecondarySlot*(SlotSize.x + Spacing.x).
		var rect = new Rect(rectB.xMax, Margin.y + SlotSize.y + Spacing.y,
			(NumSecondarySlot)*(SlotSize.x + Spacing.x) - rectB.xMax, SlotSize.y);
		
		ContrastedCharacterTextRenderer.ContainerObject.SetPositionInFixedParent(rect);
	}

	/// <summary>
	/// Empties whichever slot holds the dragged entity. For slot 0 it goes through Contrast(null),
	/// so the label, flip button and listeners update as well.
	/// </summary>
	private void QuickbarController_DraggedAway(EntityView entity)
	{
		for (int i = 0; i < SlotList.Count; i++)
		{
			if (SlotList[i].Entity == entity)
			{
				if (i == 0)
				{
					Contrast(null);
					
					break;
				}
				
				SetSlot(i, null);
				
				break;
			}
		}
	}

	/// <summary>
	/// A Ctrl+right-click on the contrast card clears the contrast and flags the click as cancelled
	/// through CancelRequested.
	/// </summary>
	private void OnFirstSlotClicked(object sender, EntityClickedEventArgs eventArgs)
	{
		if (eventArgs.PointerEventData.button == PointerEventData.InputButton.Right)
		{
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
				
				Contrast(null);

				eventArgs.CancelRequested = true;
			}
		}
	}

	private void OnSecondarySlotClicked(object sender, EntityClickedEventArgs eventArgs)
	{
		if (eventArgs.PointerEventData.button == PointerEventData.InputButton.Right)
		{
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

				// The search starts at index 1 because the clicked card is a secondary one; the
				// first slot holding that entity is emptied.
				for (int i = 1; i < SlotList.Count; i++)
				{
					if (SlotList[i].Entity == eventArgs.Entity)
					{
						SetSlot(i, null);

						break;
					}
				}

				eventArgs.CancelRequested = true;
			}
		}
	}

	private void FlipFocusedContrastedButton_Clicked(object sender, PointerEventData eventData)
	{
		// Both old values are captured before either side changes, so the swap uses the original
		// pair.
		var oldContrast = ContrastedCharacter;
		var oldFocused = GameManager.EntityViewManager.LeftEntity as CharacterView;
		
		if (oldContrast != null)
		{
			GameManager.EntityViewManager.Focus(oldContrast, true,
				EntityViewManager.NavigationDirection.New);
		}
		else
			GameManager.EntityViewManager.ClearFocused(true);

		// oldFocused is null when nothing was focused or the left entity is not a character; in
		// that case the contrast slot is cleared.
		Contrast(oldFocused);
	}

	private void OnEntityDropped(int slot, EntityView entity)
	{
		// Slot 0 accepts only characters, so a non-character dropped there is ignored.
		if (slot == 0 && entity is CharacterView)
			Contrast(entity as CharacterView);
		else if (slot != 0)
		{
			// The entity is first removed from the slot it already occupies. Example: an entity in
			// slot 3 dropped on slot 5 clears slot 3, then slot 5 takes it and replaces whatever
			// slot 5 held.
			for (int i = 0; i < SlotList.Count; i++)
			{
				if (SlotList[i].Entity == entity)
				{
					if (i == 0)
					{
						Contrast(null);
					}
					else
					SetSlot(i, null);

					break;
				}
			}

			SetSlot(slot, entity);
		}
	}

	public void InitializeQuickbarController(GameManager gameManager)
	{
		// Base initialization comes first because the calls below read GameManager rather than the
		// argument.
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		
		for (int i = 0; i < SlotList.Count; i++)
			SlotList[i].InitializeQuickbarSlotController(GameManager, i == 0);
		
		ContrastedCharacterTextRenderer.InitializeTextRenderer(GameManager, TextType.Normal,
			TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
		ContrastedCharacterTextRenderer.margin = new Vector4(4, 0, 4, 0);

		ContrastedCharacterTextRenderer.SetBackingTooltipText(LazyText.Get(Parameters.GetString(
			"UI.Quickbar.ContrastedCharacterLabel")));
		
		UpdateLabel();
		
		TooltipController.InitializeTooltipController(gameManager);
		TooltipController.SetTooltipText(FlipFocusedContrastedButton.gameObject,
			LazyText.Get(Parameters.GetString("UI.Quickbar.FlipFocusedContrastButton")));
		
		// The label also follows ContrastedCharacterManager, which this class only reads.
		GameManager.ContrastedCharacterManager.ContrastedCharacterChanged += ContrastedCharacterManager_ContrastedCharacterChanged;
	}

	public override void UpdateContents()
	{
		UpdateLabel();
	}

	private void ContrastedCharacterManager_ContrastedCharacterChanged(object sender, ContrastedCharacterChangedEventArgs eventArgs)
	{
		UpdateLabel();
	}

	/// <summary>
	/// Calls SetEntity directly instead of SetSlot, so nothing is written back. No label refresh,
	/// flip-button update or ContrastedCharacterChanged event follows, but each filled secondary
	/// slot still bumps the tutorial counter.
	/// </summary>
	public void LoadQuickbar()
	{
		for (int i = 0; i < SlotList.Count; i++)
		{
			SlotList[i].SetEntity(GameManager.Game.UISettings.GetQuickbarSlot(i));
		}
	}

	/// <summary>
	/// The text comes from ContrastedCharacterManager's character, not from slot 0. Slot 0 decides
	/// only the alignment and whether the connectors show.
	/// </summary>
	private void UpdateLabel()
	{
		LazyText label;
	
		var c = GameManager.ContrastedCharacterManager.ContrastCharacter;
		
		// The checks run in priority order, so a player character who is also a ruler gets the
		// Player text.
		if (c == null)
			label = LazyText.Empty;
		else if (c.IsPlayerCharacter)
			label = GameManager.Game.GetText("Quickbar.Label.Player", "Character", c);
		else if (c.IsRuler)
			label = GameManager.Game.GetText("Quickbar.Label.Ruler", "Character", c,
				"Domain", c.House.GetDomain());
		else if (c.IsHead)
			label = GameManager.Game.GetText("Quickbar.Label.Head", "Character", c,
				"House", c.House);
		else
			label = GameManager.Game.GetText("Quickbar.Label.Member", "Character", c,
				"House", c.House);

		// Alignment is right for the player character, left when the manager's character is in
		// slot 0, and centred otherwise. With no character the previous alignment is kept.
		if (c != null)
		{
			if (c.IsPlayerCharacter)
				ContrastedCharacterTextRenderer.alignment = TextAlignmentOptions.Right;
			else if (GameManager.ContrastedCharacterManager.ContrastCharacter ==
			    ContrastedCharacter)
				ContrastedCharacterTextRenderer.alignment = TextAlignmentOptions.Left;
			else
				ContrastedCharacterTextRenderer.alignment = TextAlignmentOptions.Center;
		}

		ContrastedCharacterTextRenderer.SetText(label);
		
		// The null test matters: with no manager character and an empty slot 0, both sides are
		// null and would otherwise compare equal.
		ConnectorImageA.gameObject.SetActive(GameManager.ContrastedCharacterManager.ContrastCharacter != null &&
			GameManager.ContrastedCharacterManager.ContrastCharacter == ContrastedCharacter);
		
		ConnectorImageB.gameObject.SetActive(GameManager.ContrastedCharacterManager.ContrastCharacter != null &&
			GameManager.ContrastedCharacterManager.ContrastCharacter == ContrastedCharacter);
	}

	/// <summary>
	/// Uses the same key order but leaves alignment and connectors untouched; null gives an empty
	/// label.
	/// </summary>
	private void UpdateLabel(CharacterView shownCharacter)
	{
		LazyText label;
	
		if (shownCharacter != null)
		{
			if (shownCharacter.IsPlayerCharacter)
				label = GameManager.Game.GetText("Quickbar.Label.Player", "Character", shownCharacter);
			else if (shownCharacter.IsRuler)
				label = GameManager.Game.GetText("Quickbar.Label.Ruler", "Character", shownCharacter,
					"Domain", shownCharacter.House.GetDomain());
			else if (shownCharacter.IsHead)
				label = GameManager.Game.GetText("Quickbar.Label.Head", "Character", shownCharacter,
					"House", shownCharacter.House);
			else
				label = GameManager.Game.GetText("Quickbar.Label.Member", "Character", shownCharacter,
					"House", shownCharacter.House);
		}
		else
			label = LazyText.Empty;

		ContrastedCharacterTextRenderer.SetText(label);
	}

	public void Contrast(CharacterView character)
	{
		// An invisible character is rejected with no change, while null is accepted and clears the
		// contrast slot.
		if (character != null && !character.IsVisible)
			return;
		
		// Removes the character from the secondary slots so it is not shown twice. With null, the
		// first empty secondary slot matches and is rewritten as empty.
		for (int i = 1; i < SlotList.Count; i++)
		{
			if (SlotList[i].Entity == character)
			{
				SetSlot(i, null);

				break;
			}
		}
		
		SetSlot(0, character);
		
		// These run after the slot change so they see the new slot 0. The tutorial trigger fires
		// even when the slot is cleared.
		UpdateLabel();

		UpdateFlipButtonStatus();
		
		if (ContrastedCharacterChanged != null)
			ContrastedCharacterChanged(character);
		
		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.ContrastedNextCharacter);
	}

	public void Add(EntityView entity)
	{
		// Does nothing if the entity is invisible, already in any slot, or every eligible slot is
		// full.
		if (!entity.IsVisible)
			return;
		
		// Factions and leagues are stored as their house, and the house's visibility is checked
		// again below.
		if (entity is FactionView || entity is LeagueView)
			entity = entity.GetHouse();
		
		if (!entity.IsVisible)
			return;
		
		var entityExists = false;
		
		for (var i = 0; i < SlotList.Count; i++)
		{
			if (SlotList[i].Entity == entity)
			{
				entityExists = true;
				
				break;
			}
		}
		
		if (!entityExists)
		{
			// Only characters may take the empty contrast slot. Example: a character with slots 0
			// to 2 filled goes to slot 3.
			var startingSlot = entity is CharacterView ? 0 : 1;
			
			for (var i = startingSlot; i < SlotList.Count; i++)
			{
				if (SlotList[i].Entity == null)
				{
					if (i == 0)
						Contrast(entity as CharacterView);
					else
						SetSlot(i, entity);
					
					break;
				}
			}
		}
	}

	public void UpdateFlipButtonStatus()
	{
		// Enabled when a swap is possible: the contrast is set and the left entity is empty or a
		// character, or the contrast is empty and the left entity is a character. Both empty, or a
		// non-character on the left, disables it.
		FlipFocusedContrastedButton.IsButtonEnabled =
			(ContrastedCharacter != null && GameManager.EntityViewManager.LeftEntity == null) ||
			(ContrastedCharacter != null && GameManager.EntityViewManager.LeftEntity is CharacterView) ||
			(ContrastedCharacter == null && GameManager.EntityViewManager.LeftEntity != null &&
			GameManager.EntityViewManager.LeftEntity is CharacterView);
	}

	private void AddSlot(Vector2 pos)
	{
		// Slots are numbered from 1 using the count before appending, so index 0 is named Slot
		// (1).
		var slot = UIFactory.CreateWithComponent<QuickbarSlotController>("Slot (" + (SlotList.Count + 1) + ")", gameObject);
		slot.gameObject.SetPositionInFixedParent(new Rect(pos, SlotSize));
		
		SlotList.Add(slot);
	}

	private void SetSlot(int index, EntityView entity)
	{
		// Persisting here keeps UISettings in step with what LoadQuickbar restores.
		GameManager.Game.UISettings.SetQuickbarSlot(index, entity);
		SlotList[index].SetEntity(entity);
	}

	private class QuickbarSlotController : ExtendedBehaviour
	{
		public EntityView Entity { get; private set; }

		public EntityCardController Card { get; private set; }
		
		public EntityDragListener DragListener { get; private set; }

		private GameManager GameManager;

		private bool IsFirstSlot;
		
		private Image BackgroundImage;

		private Image GlowImage;
		
		private TooltipController TooltipController;
		
		public event Action<EntityView> DraggedAway;

		private void Awake()
		{
			TooltipController = gameObject.AddComponent<TooltipController>();

			BackgroundImage = UIFactory.CreateWithComponent<Image>("Background Test", gameObject);

			BackgroundImage.SetConcise(ColorLibrary.CharacterSlotTint.ToColor(), null);
			
			// The background covers only the portrait area, mapped from the card reference rect
			// into this slot.
			BackgroundImage.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect,
				RevisedCharacterCardController.PortraitRefRect);
			
			// Drops reported by this listener are the ones QuickbarController handles through
			// DragListener.
			DragListener = BackgroundImage.gameObject.AddComponent<EntityDragListener>();
			DragListener.EntityHoverEntered += DragListener_EntityHover;
			DragListener.EntityHoverExited += DragListener_EntityHoverExited;
			
			BackgroundImage.gameObject.AddComponent<EntityDragListener>();
			
			// By Unity sibling order the card draws over the background, and the glow, created
			// later, draws over the card.
			Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
			Card.gameObject.SetCustomStretch(0, 0, 1, 1);
			// Forwards the slot's current entity, which is null for an empty slot.
			Card.DraggedAway += Card_DraggedAway;

			GlowImage = UIFactory.CreateWithComponent<Image>("Glow", gameObject);
			
			GlowImage.gameObject.SetCustomStretch(RevisedCharacterCardController.RefRect,
				RevisedCharacterCardController.PortraitRefRect);
			
			GlowImage.color = new Color(1, 1, 1, 0.125f);

			// Keeps the glow from intercepting pointer events meant for the card and drop target
			// beneath it.
			GlowImage.raycastTarget = false;
			
			GlowImage.gameObject.SetActive(false);
		}

		/// <summary>
		/// Must run before SetEntity puts an entity in a secondary slot, because that path reads
		/// GameManager.
		/// </summary>
		public void InitializeQuickbarSlotController(GameManager gameManager, bool isFirstSlot)
		{
			GameManager = gameManager;
			
			IsFirstSlot = isFirstSlot;
			
			TooltipController.InitializeTooltipController(GameManager);
			
			Card.InitializeEntityCardController(GameManager, true, true);

			if (isFirstSlot)
				TooltipController.SetTooltipText(BackgroundImage.gameObject,
					Parameters.GetString("Quickbar.ContrastSlot.Tooltip"));
			else
				TooltipController.SetTooltipText(BackgroundImage.gameObject,
					Parameters.GetString("Quickbar.GeneralSlot.Tooltip"));
		}

		private void Card_DraggedAway()
		{
			if (DraggedAway != null)
				DraggedAway(Entity);
		}

		private void DragListener_EntityHover(EntityView obj)
		{
			GlowImage.gameObject.SetActive(true);
		}
		
		private void DragListener_EntityHoverExited(EntityView obj)
		{
			GlowImage.gameObject.SetActive(false);
		}
		
		public void SetEntity(EntityView entity)
		{
			Entity = entity;
			
			Card.Set(Entity, null);

			// Only secondary slots count, and every non-null set counts, including restores from
			// LoadQuickbar and moves between slots.
			if (!IsFirstSlot && Entity != null)
			{
				GameManager.Game.TutorialStateManager.Increment(TutorialCounter.AddedQuickbarCharacter);
			}
		}
	}
}
