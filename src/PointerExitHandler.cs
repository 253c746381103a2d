using UnityEngine.EventSystems;

/// <summary>
/// Raises PointerExited, with this GameObject as sender, when the pointer leaves the object. The
/// event system sends no exit while the pointer only moves on to one of the object's children.
/// </summary>
internal class PointerExitHandler : ExtendedBehaviour, IPointerExitHandler
{
    public event PointerEventHandler PointerExited;

    public void OnPointerExit(PointerEventData eventData)
    {
        PointerExited?.Invoke(gameObject, eventData);
    }
}
