using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A domain's flag: its emblem in a light shade of the flag colour on a dark shade of it, framed
/// thickly for the great domains (leagues, factions, the player's) and thinly for the others.
/// Needs no game, so the new-game screen can show the flag being chosen.
/// </summary>
internal class DomainCardBaseController : ExtendedBehaviour
{
    /// <summary>
    /// The emblem is inset by an eighth of the card on every side.
    /// </summary>
    private const float EmblemInset = 0.125f;

    private Image Background;
    private Image Emblem;
    private Image Border;

    private IDomainView Domain;

    private void Awake()
    {
        name = "Domain Card Base";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        Background = gameObject.AddComponent<Image>();

        Emblem = UIFactory.CreateWithComponent<Image>("Emblem", gameObject);
        Emblem.gameObject.SetCustomStretch(EmblemInset, EmblemInset, 1f - EmblemInset, 1f - EmblemInset);
        Emblem.raycastTarget = false;

        Border = UIFactory.CreateWithComponent<Image>("Border", gameObject);
        Border.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
        Border.raycastTarget = false;
    }

    public void InitializeDomainCardBaseController()
    {
        Domain = null;
        UpdateContents();
    }

    public void Set(IDomainView domain)
    {
        Domain = domain;
        UpdateContents();
    }

    /// <summary>
    /// Reads the flag again; the new-game screen changes it in place.
    /// </summary>
    public void UpdateContents()
    {
        Emblem.gameObject.SetActive(Domain != null);
        Border.gameObject.SetActive(Domain != null);

        if (Domain == null)
        {
            Background.SetConcise(Telmetra.StarDynasties.Engine.UI.ColorLibrary.WindowBackground.ToColor());
            return;
        }

        Color flagColor = Domain.Flag.PrimaryColor.ToColor();
        Background.SetConcise(flagColor.Darken(0.5f));
        Emblem.SetConcise(flagColor.Brighten(0.5f), MainManager.ResourceManager.GetImage(Domain.Flag.EmblemID));

        bool isGreat = Domain.HouseType == HouseType.League || Domain.HouseType == HouseType.Faction || Domain.HouseType == HouseType.Player;
        Border.SetConcise(flagColor.Brighten(0.5f), isGreat ? UIFactory._BorderSprite : UIFactory._TooltipBorderSpriteThin, Image.Type.Sliced);
    }
}
