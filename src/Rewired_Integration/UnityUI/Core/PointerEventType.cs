namespace Rewired.Integration.UnityUI {

    /// <summary>
    /// Pointer event type. Each maps to a PointerInputModule.
    /// </summary>
    public enum PointerEventType {
        Mouse,
        Touch
    }
}
