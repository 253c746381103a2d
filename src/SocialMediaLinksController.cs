/*
 * Builds a fixed-size horizontal strip of four clickable social-media icons, each of which opens a
 * web address with Application.OpenURL. The positions are worked out once in static rectangles,
 * each placed after the previous one's right edge. The wide first logo is 160 wide at x 0. The
 * next starts at 160 + 4×2 = 168 and ends at 216, the third spans 218 to 266, and the last spans
 * 268 to 316. Size is therefore (316, 48), and Awake gives the strip exactly this size before
 * placing the icons inside it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates a set of elements that links to various social media outlets
/// with clickable links.
/// </summary>
internal class SocialMediaLinksController : ExtendedBehaviour
{
    private const float Spacing = 2f;
    private static readonly Vector2 LogoSize = new Vector2(48f, 48f);
    private static readonly Rect DiscordLogoRect = new Rect(0, 0, 160f, LogoSize.y);
    private static readonly Rect RedditLogoRect = new Rect(DiscordLogoRect.xMax + Spacing * 4, 0, LogoSize.x, LogoSize.y);
    private static readonly Rect TwitterLogoRect = new Rect(RedditLogoRect.xMax + Spacing, 0, LogoSize.x, LogoSize.y);
    private static readonly Rect FacebookLogoRect = new Rect(TwitterLogoRect.xMax + Spacing, 0, LogoSize.x, LogoSize.y);

    public static readonly Vector2 Size = new Vector2(FacebookLogoRect.xMax, LogoSize.y);

    private void Awake()
    {
        name = @"Social Media Links";
        UIFactory.SetSize(gameObject, Size);

        AddClickableIcon(@"Discord Logo", "discordlogo_full", DiscordLogoRect, (o, e) => Application.OpenURL("https://chat.example/invite/community"));
        AddClickableIcon(@"Reddit Logo", "redditlogo", RedditLogoRect, (o, e) => Application.OpenURL("https://forum.example/r/community/"));
        AddClickableIcon(@"Twitter Logo", "twitterlogo", TwitterLogoRect, (o, e) => Application.OpenURL("https://microblog.example/community"));
        AddClickableIcon(@"Facebook Logo", "facebooklogo", FacebookLogoRect, (o, e) => Application.OpenURL("https://social.example/community/"));
    }

    /// <summary>
    /// Each icon is an Image placed at its fixed rectangle inside the strip, with a click handler
    /// added on the same object; the Image is returned to the caller, though Awake does not use it.
    /// </summary>
    private Image AddClickableIcon(string objName, string spriteName, Rect rect, PointerEventHandler clickHandler)
    {
        var icon = UIFactory.CreateWithComponent<Image>(objName, gameObject);
        UIFactory.SetPositionInFixedParent(icon.gameObject, rect);
        icon.sprite = MainManager.ResourceManager.GetImage(spriteName);
        icon.gameObject.AddComponent<PointerClickHandler>().PointerClicked += clickHandler;

        return icon;
    }
}
