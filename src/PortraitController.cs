using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pooled layered portrait: one Image per feature of an IPortrait (face, eyes, hair, costume, ...),
/// each showing the sprite named after the feature's id and tinted with its colour. Given a
/// character, it also shows the character's tooltip, sets the hovered entity, and on a click
/// raises PortraitClicked and then focuses the character.
/// </summary>
internal class PortraitController : PooledGalaxyUpdateLinkedBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IHoveredEntityChangedHandler
{
    /// <summary>
    /// Layers from back to front. A layer's sprite is "portrait_{sex}_{layer}_{id}", e.g.
    /// "portrait_female_hair_3".
    /// </summary>
    private static readonly Layer[] Layers = new Layer[]
    {
        new Layer("face", p => p.FaceID, SkinColor),
        new Layer("eyes", p => p.EyesID, p => Color.white),
        new Layer("iris", p => p.EyesID, p => p.IrisColor.ToColor()),
        new Layer("nose", p => p.NoseID, SkinColor),
        new Layer("mouth", p => p.MouthID, SkinColor),
        new Layer("eyebrows", p => p.EyebrowsID, p => p.HairColor.ToColor()),
        new Layer("costume", p => p.CostumeID, p => p.CostumeBaseColor.ToColor()),
        new Layer("costumehighlight", p => p.CostumeID, p => p.CostumeHighlightColor.ToColor()),
        new Layer("hair", p => p.HairID, p => p.HairColor.ToColor()),
        new Layer("accessory", p => p.AccessoryID, p => Color.white),
    };

    /// <summary>
    /// Shown alone for a portrait the player may not see.
    /// </summary>
    private const string UnknownSpriteID = "portrait_unknown";

    private Image Background;
    private GameObject LayerContainer;
    private readonly List<Image> LayerImages = new List<Image>();
    private Image UnknownImage;
    private Image HoverHighlight;

    private TooltipController TooltipController;

    private bool IsTooltipped;
    private bool IsClickable;
    private bool IsHoverSensitive;
    private bool IsHoverTarget;

    private CharacterView Character;
    private WorldTime AtTime;
    private IPortrait Portrait;

    public LayoutElement LayoutElement { get; private set; }

    public event DisposableEventHandler<EntityClickedEventArgs> PortraitClicked;

    private void Awake()
    {
        name = "Portrait";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        LayoutElement = gameObject.AddComponent<LayoutElement>();
        TooltipController = gameObject.AddComponent<TooltipController>();

        // The background takes the pointer, so clicks and hovers land on this object.
        Background = gameObject.AddComponent<Image>();
        Background.SetConcise(Telmetra.StarDynasties.Engine.UI.ColorLibrary.WindowBackground.ToColor());

        // The layers share one container, so a portrait facing the other way is one mirror of it.
        LayerContainer = UIFactory.CreateEmpty("Layers", gameObject);
        LayerContainer.SetCustomStretch(0f, 0f, 1f, 1f);

        for (int i = 0; i < Layers.Length; i++)
        {
            Image layerImage = UIFactory.CreateWithComponent<Image>(Layers[i].Name, LayerContainer);
            layerImage.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
            layerImage.raycastTarget = false;
            LayerImages.Add(layerImage);
        }

        UnknownImage = UIFactory.CreateWithComponent<Image>("Unknown", gameObject);
        UnknownImage.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
        UnknownImage.SetConcise(Telmetra.StarDynasties.Engine.UI.ColorLibrary.TextDarker.ToColor(), MainManager.ResourceManager.GetImage(UnknownSpriteID));
        UnknownImage.raycastTarget = false;

        HoverHighlight = UIFactory.CreateWithComponent<Image>("Hover Highlight", gameObject);
        HoverHighlight.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
        HoverHighlight.SetConcise(Telmetra.StarDynasties.Engine.UI.ColorLibrary.UIHighlighted.ToColor(), UIFactory._BorderSprite, Image.Type.Sliced);
        HoverHighlight.raycastTarget = false;
        HoverHighlight.gameObject.SetActive(false);

        Show();
    }

    /// <summary>
    /// A portrait outside a game (menus): no tooltip, click or hover.
    /// </summary>
    public void InitializePortraitController()
    {
        SetFlags(false, false, false, false);
    }

    public void InitializePortraitController(GameManager gameManager, bool isTooltipped, bool isClickable, bool isHoverSensitive, bool isHoverTargetWhenUntooltipped = false)
    {
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }

        InitializePooledGalaxyUpdateLinkedBehaviour(gameManager);
        TooltipController.InitializeTooltipController(gameManager);

        SetFlags(isTooltipped, isClickable, isHoverSensitive, isTooltipped || isHoverTargetWhenUntooltipped);

        if (IsHoverSensitive)
        {
            GameManager.HoveredEntityManager.Subscribe(this);
        }
    }

    private void SetFlags(bool isTooltipped, bool isClickable, bool isHoverSensitive, bool isHoverTarget)
    {
        IsTooltipped = isTooltipped;
        IsClickable = isClickable;
        IsHoverSensitive = isHoverSensitive;
        IsHoverTarget = isHoverTarget;

        UpdateTooltip();
    }

    /// <summary>
    /// The pool keeps the object for another owner, so its subscribers, subject, hover and layout
    /// are dropped.
    /// </summary>
    public override void OnPoolRelease()
    {
        PortraitClicked = null;

        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.ClearHoveredEntity(this);
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }

        TooltipController.ClearTooltip(gameObject);
        TooltipController.Hide();

        Character = null;
        AtTime = null;
        Portrait = null;
        IsTooltipped = IsClickable = IsHoverSensitive = IsHoverTarget = false;
        Show();

        LayoutElement.minWidth = LayoutElement.minHeight = -1f;
        LayoutElement.preferredWidth = LayoutElement.preferredHeight = -1f;
        LayoutElement.flexibleWidth = LayoutElement.flexibleHeight = -1f;

        base.OnPoolRelease();
    }

    public override void OnDestroy()
    {
        if (GameManager != null && GameManager.HoveredEntityManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Shows a portrait that belongs to no character, e.g. the one being made on the new-game
    /// screen.
    /// </summary>
    public void SetPortrait(IPortrait portrait)
    {
        Character = null;
        AtTime = null;
        Portrait = portrait;

        name = "Portrait";
        UpdateTooltip();
        Show();
    }

    /// <summary>
    /// A null atTime means the present.
    /// </summary>
    public void SetPortrait(CharacterView character, WorldTime atTime = null)
    {
        Character = character;
        AtTime = atTime;

        name = character == null ? "Portrait" : "Portrait (" + character.GetName() + ")";
        UpdateTooltip();
        UpdateContents();
    }

    /// <summary>
    /// Reads the character's portrait again (it changes as the character ages), or redraws the
    /// portrait given, which its owner may have changed in place.
    /// </summary>
    public override void UpdateContents()
    {
        if (Character != null)
        {
            Portrait = Character.GetPortrait(AtTime);
        }

        Show();
    }

    private void Show()
    {
        bool isKnown = Portrait != null && Portrait.IsVisible && (Character == null || Character.IsVisible);

        LayerContainer.SetActive(isKnown);
        // Nothing at all for no portrait; a silhouette for one the player may not see.
        UnknownImage.gameObject.SetActive(Portrait != null && !isKnown);

        if (isKnown)
        {
            string sex = Portrait.Sex.ToString().ToLowerInvariant();

            for (int i = 0; i < Layers.Length; i++)
            {
                LayerImages[i].SetConcise(Layers[i].GetColor(Portrait), MainManager.ResourceManager.GetImage("portrait_" + sex + "_" + Layers[i].Name + "_" + Layers[i].GetID(Portrait)));
            }

            // ID 1 faces the other way: the layers are mirrored about the portrait's centre.
            LayerContainer.transform.localScale = new Vector3(Portrait.ID == 1 ? -1f : 1f, 1f, 1f);
        }

        UpdateHoverHighlight();
    }

    private void UpdateTooltip()
    {
        if (IsTooltipped && Character != null)
        {
            TooltipController.SetTooltip(gameObject, Character);
        }
        else
        {
            TooltipController.ClearTooltip(gameObject);
        }
    }

    private void UpdateHoverHighlight()
    {
        HoverHighlight.gameObject.SetActive(IsHoverSensitive && Character != null && GameManager != null && GameManager.HoveredEntityManager.HoveredEntity == Character);
    }

    void IHoveredEntityChangedHandler.HoveredEntityChanged(HoveredEntityChangedEventArgs args)
    {
        UpdateHoverHighlight();
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (IsHoverTarget && Character != null)
        {
            GameManager.HoveredEntityManager.SetHoveredEntity(this, Character, HoveredEntityContext.Portrait);
        }
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (IsHoverTarget && GameManager != null)
        {
            GameManager.HoveredEntityManager.ClearHoveredEntity(this);
        }
    }

    /// <summary>
    /// Subscribers see the click first and may cancel the focus that follows.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (Character == null)
            return;

        using (EntityClickedEventArgs eventArgs = EntityClickedEventArgs.Get(eventData, Character))
        {
            if (PortraitClicked != null)
                PortraitClicked(this, eventArgs);

            if (IsClickable && !eventArgs.CancelRequested)
            {
                GameManager.EntityViewManager.HandleClick(Character, eventData);
            }
        }

        // A click that swaps panels hides or releases this portrait, and no pointer exit reaches a
        // hidden object: the hover it set goes now.
        if (!gameObject.activeInHierarchy && GameManager != null)
        {
            GameManager.HoveredEntityManager.ClearHoveredEntity(this);
        }
    }

    /// <summary>
    /// Skin tone from the portrait's normalised shifts: hue from rosy (0) to golden (1), value
    /// from dark (0) to light (1).
    /// </summary>
    private static Color SkinColor(IPortrait portrait)
    {
        Color tone = Color.Lerp(new Color(0.98f, 0.80f, 0.72f), new Color(0.96f, 0.84f, 0.62f), portrait.NormalizedSkinColor_HueShift);
        float value = Mathf.Lerp(0.35f, 1f, portrait.NormalizedSkinColor_ValueShift);
        return new Color(tone.r * value, tone.g * value, tone.b * value, 1f);
    }

    private class Layer
    {
        public readonly string Name;
        public readonly Func<IPortrait, int> GetID;
        public readonly Func<IPortrait, Color> GetColor;

        public Layer(string name, Func<IPortrait, int> getID, Func<IPortrait, Color> getColor)
        {
            Name = name;
            GetID = getID;
            GetColor = getColor;
        }
    }
}
