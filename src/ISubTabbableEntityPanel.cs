using System;

/// <summary>
/// An entity panel whose tabs can be opened by the engine's sub-panel type (a hint's info
/// sequence names the types).
/// </summary>
internal interface ISubTabbableEntityPanel
{
    void SetSubPanel(Type subPanelType);
}
