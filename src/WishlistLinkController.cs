/*
 * Builds a fixed-size button at the bottom middle of its parent. It has a text label on the left
 * and a logo on the right, with an invisible clicker over both. Clicking anywhere in that area
 * opens the store page through Application.OpenURL.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class WishlistLinkController : ExtendedBehaviour
{
    private static readonly Vector2 LogoSize = new Vector2(155, 48);
    private static readonly Vector2 TextSize = new Vector2(96, 48);
    /// <summary>
    /// The width is 96 + 155 = 251 and the height is 48, taken from the logo.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(LogoSize.x + TextSize.x, LogoSize.y);

    public WishlistLinkController()
    {
    }

    public void Awake()
    {
        name = "Wishlist Now";

        UIFactory.SetSize(gameObject, Size);
        UIFactory.SetPositionFromBottomMiddle(gameObject, Size.x / 2, 0);

        var text = TextRenderer.CreateWithinContainer(gameObject);
        // The label occupies x 0 to 96, and the logo then runs from 96 to 251.
        text.ContainerObject.SetPositionInFixedParent(new Rect(0,0,TextSize.x, TextSize.y));
        text.InitializeTextRenderer(null, TextType.List, TMPro.TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.WishlistButton"), null));

        Image logo = UIFactory.CreateWithComponent<Image>("Steam Logo", gameObject);
        (logo).gameObject.SetPositionInFixedParent(new Rect(TextSize.x, 0, LogoSize.x, LogoSize.y));
        logo.sprite = MainManager.ResourceManager.GetImage("steamlogo");

        // The clicker is created last, so it is drawn above the label and logo and covers the full
        // 251 by 48 area. Its zero alpha keeps it invisible.
        Image clicker = UIFactory.CreateWithComponent<Image>("Clicker", gameObject);
        clicker.color = new Color(0f,0f,0f,0f);
        clicker.gameObject.SetPositionInFixedParent(new Rect(0,0, Size.x, Size.y));
        clicker.gameObject.AddComponent<PointerClickHandler>().PointerClicked += (o, e) => Application.OpenURL("https://store.steampowered.com/app/1194590/Star_Dynasties/");
    }
}
