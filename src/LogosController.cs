/*
 * Lays out two logo images side by side inside this object, at a fixed size. The left image is
 * placed at the origin, then there is a gap, then the right image. The strip's total Size is
 * worked out from the two logo widths plus the gap, so other code can reserve room for it.
 */
using UnityEngine;
using UnityEngine.UI;

internal class LogosController : ExtendedBehaviour
{
    private static readonly Vector2 IcebergLogoSize = new Vector2(195, 64);
    private static readonly Vector2 TelmetraLogoSize = new Vector2(103, 64);
    /// <summary>
    /// The width is 195 + 16 + 103 = 314 and the height is 64. Spacing is a const, so it is already
    /// set here even though it is declared below.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(IcebergLogoSize.x + Spacing + TelmetraLogoSize.x, IcebergLogoSize.y);
    private const float Spacing = 16f;

    public LogosController()
    {
    }

    public void Awake()
    {
        name = "Wishlist Now";

        UIFactory.SetSize(gameObject, Size);

        Image logo1 = UIFactory.CreateWithComponent<Image>("Telmetra Games Logo", gameObject);
        (logo1).gameObject.SetPositionInFixedParent(new Rect(0,0,TelmetraLogoSize.x, TelmetraLogoSize.y));
        logo1.sprite = MainManager.ResourceManager.GetImage("pawleygameslogo");

        Image logo2 = UIFactory.CreateWithComponent<Image>("Iceberg Logo", gameObject);
        (logo2).gameObject.SetPositionInFixedParent(new Rect(TelmetraLogoSize.x + Spacing, 0, IcebergLogoSize.x, IcebergLogoSize.y));
        logo2.sprite = MainManager.ResourceManager.GetImage("iceberglogo");
    }
}
