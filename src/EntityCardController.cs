/*
 * Shows any entity in one card slot by handing it to a sub-card that matches its kind: character,
 * domain, star system or dead faction. Each sub-card is created the first time it is needed and
 * then kept, and EnableOnly hides all the others. Set stores the entity and optional time and
 * calls UpdateContents, which dispatches on the entity type. Clicks from the sub-cards are passed
 * on as CardClicked unless a cancel was requested. Drags from all but the dead-faction card are
 * passed on as DraggedAway. The character card comes from the global object pool and goes back to
 * it in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;


/// <summary>
/// Card for displaying entity views in a standard way.
/// </summary>
internal class EntityCardController : GalaxyUpdateLinkedBehaviour {
    static readonly Vector2 RefSize = new Vector2(144, 128);
    /// <summary>
    /// Width over height of the reference size: 144 / 128 = 1.125.
    /// </summary>
    public static readonly float AspectRatio = RefSize.x / RefSize.y;
    static ILog Log = LogManager.GetLogger(typeof(EntityCardController));

    RevisedCharacterCardController CharacterCard;
    DomainCardController DomainCard;
    StarSystemCardController StarSystemCard;
    DeadFactionCardController DeadFactionCard;


    /// <summary>
    /// Entity and time last given to Set; UpdateContents reads both again on every refresh.
    /// </summary>
    Telmetra.StarDynasties.Engine.Views.Views.EntityView Entity;
    WorldTime AtTime;
    bool IsClickable;
    bool IsTooltipped;
    #region Events

    public event Action DraggedAway;

    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;
    #endregion
    #region Unity

    void Awake() {
        name = "Entity Card";
    }
    #endregion
    #region Properties
    #endregion
    #region Methods

    /// <summary>
    /// Flags are stored for sub-cards created later, and any sub-card that already exists is
    /// initialized again with the new flags.
    /// </summary>
    public void InitializeEntityCardController(GameManager gameManager, bool isClickable = true, bool isTooltipped = true) {
        this.InitializeGalaxyUpdateLinkedBehaviour(gameManager);
        IsClickable = isClickable;
        IsTooltipped = isTooltipped;


        if (CharacterCard != null) {
            CharacterCard.InitializeRevisedCharacterCardController(gameManager, IsTooltipped, IsClickable);
        }
        if (DomainCard != null) {
            DomainCard.InitializeDomainCardController(gameManager, IsTooltipped, IsClickable);
        }
        if (StarSystemCard != null) {
            StarSystemCard.InitializeStarSystemCardController(gameManager, IsTooltipped, IsClickable);
        }
        if(DeadFactionCard != null) {
            DeadFactionCard.InitializeDeadFactionCardController(gameManager, IsTooltipped, IsClickable);
        }
    }

    /// <summary>
    /// Click handlers are detached from every existing sub-card; the pooled character card is also
    /// released to the pool.
    /// </summary>
    protected override void OnDestroy() {
        if (CharacterCard != null) {
            CharacterCard.PortraitClicked -= CharacterCard_PortraitClicked;
            MainManager.GlobalObjectPool.Release(CharacterCard);
        }
        if (DomainCard != null) {
            DomainCard.CardClicked -= DomainCard_CardClicked;
        }
        if(StarSystemCard != null) {
            StarSystemCard.CardClicked -= StarSystemCard_CardClicked;
        }
        if(DeadFactionCard != null) {
            DeadFactionCard.CardClicked -= DeadFactionCard_CardClicked;
        }

        base.OnDestroy();
    }

    public override void UpdateContents() {
        base.UpdateContents();

        // Order of type checks decides which card is shown. A null entity matches no case and
        // falls through to EnableOnly(null), which hides every card.
        if(Entity is CharacterView) {
            SetCharacter(Entity as CharacterView, AtTime);
        } else if(Entity is HouseView) {
            SetDomain(Entity as HouseView, AtTime);
        } else if(Entity is StarSystemView) {
            SetStarSystem(Entity as StarSystemView);
        } else if(Entity is FactionView) {
            // Dead factions get their own card; a living faction is shown through its house.
            if((Entity as FactionView).IsDead) {
                SetDeadFaction(Entity as FactionView);
            } else {
                // Leagues themselves can't be given to this controller, but if this card has been given a living faction for set, then our faction must have a league.
                HouseView domain = Entity.GetHouse();
                if (domain != null) {
                    SetDomain(domain, AtTime);
                } else {
                    // With no house to show, every card is hidden.
                    EnableOnly(null);
                }
            }
        } else if(Entity is LeagueView) {
            HouseView domain = Entity.GetHouse();
            if (domain != null) {
                SetDomain(domain, AtTime);
            } else {
                EnableOnly(null);
            }
        } else {
            EnableOnly(null);
        }
    }

    /// <summary>
    /// Sub-card events are re-raised with this controller as sender, so listeners see the entity
    /// card rather than the inner card.
    /// </summary>
    void CharacterCard_PortraitClicked(object sender, EntityClickedEventArgs eventArgs) {
        // The character card may have been clicked, but not for navigation.
        if (!eventArgs.CancelRequested && CardClicked != null) {
            CardClicked(this, eventArgs);
        }
    }
    void DomainCard_CardClicked(object sender, EntityClickedEventArgs eventArgs) {
        if (!eventArgs.CancelRequested && CardClicked != null) {
            CardClicked(this, eventArgs);
        }
    }
    void StarSystemCard_CardClicked(object sender, EntityClickedEventArgs eventArgs) {
        if (!eventArgs.CancelRequested && CardClicked != null) {
            CardClicked(this, eventArgs);
        }
    }
    void DeadFactionCard_CardClicked(object sender, EntityClickedEventArgs eventArgs) {
        if (!eventArgs.CancelRequested && CardClicked != null) {
            CardClicked(this, eventArgs);
        }
    }

    void DragHandler_DraggedAway() {
        if(DraggedAway != null) {
            DraggedAway();
        }
    }

    public void Set(EntityView entity, WorldTime atTime = null) {
        // Debug log of the current game's ID each time a card is set.
        Log.Debug($"GameManager.Game = {GameManager.Game.ID}");

        name = (entity == null) ? ("Entity Card (Empty)") : ($"Entity Card ({entity.GetName()})");

        Entity = entity;
        AtTime = atTime;

        UpdateContents();
    }

    /// <summary>
    /// Deactivates every existing sub-card except the one passed in, then activates that one.
    /// Passing null hides them all.
    /// </summary>
    void EnableOnly(ExtendedBehaviour card) {
        if (CharacterCard != card && CharacterCard != null) {
            CharacterCard.gameObject.SetActive(false);
        }
        if (DomainCard != card && DomainCard != null) {
            DomainCard.gameObject.SetActive(false);
        }
        if (StarSystemCard != card && StarSystemCard != null) {
            StarSystemCard.gameObject.SetActive(false);
        }
        if(DeadFactionCard != card && DeadFactionCard != null) {
            DeadFactionCard.gameObject.SetActive(false);
        }

        if(card != null) {
            card.gameObject.SetActive(true);
        }
    }

    void SetCharacter(CharacterView character, WorldTime atTime) {
        // On first use the field is still null, so this hides all existing cards before the new
        // card is made below.
        EnableOnly(CharacterCard);
        if (CharacterCard == null) {
            // Unlike the other sub-cards, this one is taken from the global pool, which is why
            // OnDestroy releases it.
            CharacterCard = MainManager.GlobalObjectPool.Get<RevisedCharacterCardController>(gameObject);
            UIFactory.SetCustomStretch(CharacterCard.gameObject, 0, 0, 1, 1);
            CharacterCard.InitializeRevisedCharacterCardController(GameManager, IsTooltipped, IsClickable);
            CharacterCard.PortraitClicked += CharacterCard_PortraitClicked;

            CharacterCard.DragHandler.DraggedAway += DragHandler_DraggedAway;
        }

        // Only the character and domain cards receive the time; the star system and dead-faction
        // cards are set without it.
        CharacterCard.Set(character, null, atTime);
    }

    void SetDomain(HouseView house, WorldTime atTime) {
        EnableOnly(DomainCard);
        if (DomainCard == null) {
            DomainCard = UIFactory.CreateWithComponent<DomainCardController>(gameObject);
            UIFactory.SetCustomStretch(DomainCard.gameObject, 0, 0, 1, 1);
            DomainCard.InitializeDomainCardController(GameManager, IsTooltipped, IsClickable);
            DomainCard.CardClicked += DomainCard_CardClicked;

            DomainCard.DragHandler.DraggedAway += DragHandler_DraggedAway;
        }

        DomainCard.Set(house, atTime);
    }

    void SetStarSystem(StarSystemView starSystem) {
        EnableOnly(StarSystemCard);
        if (StarSystemCard == null) {
            StarSystemCard = UIFactory.CreateWithComponent<StarSystemCardController>(gameObject);
            StarSystemCard.InitializeStarSystemCardController(GameManager, IsTooltipped, IsClickable);
            UIFactory.SetCustomStretch(StarSystemCard.gameObject, 0, 0, 1, 1);
            StarSystemCard.CardClicked += StarSystemCard_CardClicked;

            StarSystemCard.DragHandler.DraggedAway += DragHandler_DraggedAway;
        }

        StarSystemCard.Set(starSystem);
    }

    void SetDeadFaction(FactionView faction) {
        EnableOnly(DeadFactionCard);
        if(DeadFactionCard == null) {
            DeadFactionCard = UIFactory.CreateWithComponent<DeadFactionCardController>(gameObject);
            DeadFactionCard.InitializeDeadFactionCardController(GameManager, IsTooltipped, IsClickable);
            UIFactory.SetCustomStretch(DeadFactionCard.gameObject, 0, 0, 1, 1);
            // Only the click is forwarded here; this card has no drag hookup.
            DeadFactionCard.CardClicked += DeadFactionCard_CardClicked;
        }
        DeadFactionCard.Set(faction);
    }
    #endregion
}
