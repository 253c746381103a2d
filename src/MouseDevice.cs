/// <summary>
/// The mouse input device, on MainManager's object as MainManager.Mouse. Pointer input reaches
/// the UI through the event system; nothing reads this device yet, so it holds nothing.
/// </summary>
internal class MouseDevice : ExtendedBehaviour
{
}
