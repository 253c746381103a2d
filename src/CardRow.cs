/*
 * Lays out entity cards in one horizontal row. Each card is as tall as the row, with its width set
 * by the card aspect ratio, and the cards are spread out or overlapped to fit the row's width. Set
 * copies the entity list and grows or toggles the card pool, then UpdateContents positions and
 * fills the active cards. A change to the rect's size reruns the layout. InitializeCardRow must
 * run before Set, because new cards are initialized with its GameManager.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

/// <summary>
/// A horizontal row of cards with a set maximum width as well as spacing between them.
/// </summary>
internal class CardRow : GalaxyUpdateLinkedBehaviour
{
    public const int DefaultMaxSpacing = 6;

    /// <summary>
    /// Card pool that only grows. Cards past the entity count are hidden rather than destroyed, and
    /// later Set calls reuse them.
    /// </summary>
    private List<EntityCardController> CardList = new List<EntityCardController>();
    private List<EntityView> EntityList = new List<EntityView>();

    /// <summary>
    /// Row size in pixels, set only when the rect's dimensions change. Until then it is zero, so
    /// the cards get no height.
    /// </summary>
    private Vector2 Size;
    private bool IsLeftToRight;
    private float MaxSpacing;

    public CardRow()
    {
    }

    private void Awake()
    {
        // Nothing whatsoever!
    }

    public void InitializeCardRow(GameManager gameManager, bool isLeftToRight = true, int maxSpacing = DefaultMaxSpacing)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
        IsLeftToRight = isLeftToRight;
        MaxSpacing = maxSpacing;
    }

    public override void UpdateContents()
    {
        if (EntityList.Count > 0)
        {
            ResizeActiveCards();

            for (var i = 0; i < EntityList.Count; i++)
            {
                // Entity i goes to card Count-1-i, which matches the reversed card order used for
                // positions in ResizeActiveCards.
                CardList[EntityList.Count-i-1].Set(EntityList[i]);
            }
        }
    }

    public void Set<T>(IList<T> entityList) where T : EntityView
    {
        EntityList.Clear();
        EntityList.AddFromList(entityList);
        PrepareCards();
        UpdateContents();
    }

    private void OnRectTransformDimensionsChange()
    {
        var rect = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());
        Size = rect.size;
        UpdateContents();
    }

    private void PrepareCards()
    {
        // Creates only the cards still missing, so a shorter list after a longer one creates
        // nothing.
        for (var i = CardList.Count; i < EntityList.Count; i++)
        {
            var card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
            card.InitializeEntityCardController(GameManager);
            CardList.Add(card);
        }

        for (var i = 0; i < EntityList.Count; i++)
        {
            CardList[i].gameObject.SetActive(true);
        }

        for (var i = EntityList.Count; i < CardList.Count; i++)
        {
            CardList[i].gameObject.SetActive(false);
        }
    }
    
    private void ResizeActiveCards()
    {
        var itemSize = new Vector2(Size.y * EntityCardController.AspectRatio, Size.y);
        // Distance between card starts, capped at one card width plus MaxSpacing and never
        // negative. Example with 40-wide cards, MaxSpacing 6 and a 200-wide row: five cards give
        // min(46, 160/4) = 40 and overlap to fill the row exactly; two cards give min(46, 160) =
        // 46, which leaves a 6-pixel gap.
        float spacing = EntityList.Count <= 1 ? 0f : Math.Max(0f, Math.Min(itemSize.x + MaxSpacing, (Size.x - itemSize.x) / (EntityList.Count-1)));

        if (IsLeftToRight)
        {
            for (var i = 0; i < EntityList.Count; i++)
            {
                UIFactory.SetPositionInFixedParent(CardList[EntityList.Count-i-1].gameObject, new Rect(i * spacing, 0, itemSize.x, itemSize.y));
            }
        }
        else
        {
            for (var i = 0; i < EntityList.Count; i++)
            {
                // Mirrors the left-to-right layout: the card for i = 0 ends flush with the right
                // edge, and each later card steps left by spacing.
                UIFactory.SetPositionInFixedParent(CardList[EntityList.Count-i-1].gameObject, new Rect(Size.x - i * spacing - itemSize.x, 0, itemSize.x, itemSize.y));
            }
        }
    }
}
