/// <summary>
/// Told when a Steam stat's value changes, so the changed stats can be stored.
/// </summary>
internal interface IStatChangeListener
{
    void OnStatChanged();
}
