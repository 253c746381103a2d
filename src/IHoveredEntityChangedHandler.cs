/// <summary>
/// Told by HoveredEntityManager each time the entity under the pointer changes.
/// </summary>
internal interface IHoveredEntityChangedHandler
{
    void HoveredEntityChanged(HoveredEntityChangedEventArgs args);
}
