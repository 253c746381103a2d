using UnityEngine.EventSystems;

/// <summary>
/// Raises PointerEntered, with this GameObject as sender, when the pointer moves onto the object
/// or one of its children.
/// </summary>
internal class PointerEnterHandler : ExtendedBehaviour, IPointerEnterHandler
{
    public event PointerEventHandler PointerEntered;

    public void OnPointerEnter(PointerEventData eventData)
    {
        PointerEntered?.Invoke(gameObject, eventData);
    }
}
