using UnityEngine.EventSystems;

/// <summary>
/// Pointer event raised by the pointer handler components and the buttons. The sender is the
/// object that raised it: the GameObject for the handler components, the controller for buttons.
/// </summary>
internal delegate void PointerEventHandler(object sender, PointerEventData eventData);
