using UnityEngine.EventSystems;

/// <summary>
/// Raises PointerClicked, with this GameObject as sender, for every click on the object or on a
/// child that passes the click up.
/// </summary>
internal class PointerClickHandler : ExtendedBehaviour, IPointerClickHandler
{
    public event PointerEventHandler PointerClicked;

    public void OnPointerClick(PointerEventData eventData)
    {
        PointerClicked?.Invoke(gameObject, eventData);
    }
}
