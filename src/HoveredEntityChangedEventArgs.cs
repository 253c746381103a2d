using System;

/// <summary>
/// Sent with each change of the hovered entity. Handlers read the new entity from
/// HoveredEntityManager.HoveredEntity, so the change itself carries nothing.
/// </summary>
internal class HoveredEntityChangedEventArgs : EventArgs
{
    public static new readonly HoveredEntityChangedEventArgs Empty = new HoveredEntityChangedEventArgs();
}
