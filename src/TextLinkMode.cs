/// <summary>
/// How a TextRenderer treats the links in its text.
/// </summary>
internal enum TextLinkMode
{
    /// <summary>Links show and act as plain text.</summary>
    Inactive,
    /// <summary>Links show their tooltips and can be clicked.</summary>
    Active,
    /// <summary>Links show their tooltips but cannot be clicked.</summary>
    TooltipOnly,
    /// <summary>Links are switched off.</summary>
    Disabled,
}
