using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One star on the map, at its system's position on the map's world-space canvas: sized by the
/// system's rank (capital, colonised, empty), coloured by its star, ringed while the system is
/// highlighted. A click is a click on the system (left focuses it, right opens its actions, and
/// it answers a pending choice of system).
/// </summary>
internal class StarController : MapUpdateLinkedBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private MapManager MapManager;
    private StarSystemView StarSystem;
    private Image StarImage;
    private Image HighlightImage;

    /// <summary>
    /// In world units; lanes stop short of the star by twice this.
    /// </summary>
    public float Radius { get; private set; }

    private void Awake()
    {
        StarImage = gameObject.AddComponent<Image>();
        StarImage.sprite = MainManager.ResourceManager.GetImage("star");

        HighlightImage = UIFactory.CreateWithComponent<Image>("Highlight", gameObject);
        HighlightImage.SetConcise(ColorLibrary.Yellow.ToColor(), MainManager.ResourceManager.GetImage("star_highlight"));
        HighlightImage.raycastTarget = false;
    }

    public void InitializeStarController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem)
    {
        InitializeMapUpdateLinkedBehaviour(gameManager, true);
        MapManager = mapManager;
        StarSystem = starSystem;

        Vector3 position = StarSystem.GetPosition();
        transform.AsRectTransform().anchoredPosition = new Vector2(position.x, position.y);

        UpdateContents();
    }

    public override void UpdateContents()
    {
        // Hidden stars stay on the map only when the map manager shows non-visible systems.
        gameObject.SetActive(StarSystem.IsVisible || MapManager.ShowNonVisible);

        if (StarSystem.IsCapitalSystem)
        {
            Radius = MapManager.CapitalStarRadius;
        }
        else if (StarSystem.IsColonized)
        {
            Radius = MapManager.ColonizedStarRadius;
        }
        else
        {
            Radius = MapManager.EmptyStarRadius;
        }

        gameObject.SetSize(Radius * 2f, Radius * 2f);
        HighlightImage.gameObject.SetSize(Radius * 4f, Radius * 4f);

        Color color = GameManager.StarData.GetStarColor(StarSystem);
        StarImage.color = StarSystem.IsVisible ? color : color.Darken(0.5f);

        UpdateHighlighting();
    }

    public void UpdateHighlighting()
    {
        HighlightImage.gameObject.SetActive(GameManager.HighlightedSystemsController.IsHighlighted(StarSystem));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GameManager.EntityViewManager.HandleClick(StarSystem, eventData);

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            GameManager.ChooseSystemController.OnFocusStarSystem(StarSystem);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GameManager.ChooseSystemController.OnHoverStarSystem(StarSystem, true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GameManager.ChooseSystemController.OnHoverStarSystem(StarSystem, false);
    }
}
