using UnityEngine.EventSystems;

/// <summary>
/// Raises PointerUp, with this GameObject as sender, when a press on the object is released. The
/// event system sends the release to the object that took the press, such as a slider.
/// </summary>
internal class PointerUpHandler : ExtendedBehaviour, IPointerUpHandler
{
    public event PointerEventHandler PointerUp;

    public void OnPointerUp(PointerEventData eventData)
    {
        PointerUp?.Invoke(gameObject, eventData);
    }
}
