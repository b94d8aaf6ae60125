namespace Framework
{
    /// <summary>
    /// Touch events that InputEventManager broadcasts.
    /// </summary>
    public enum InputEventEnum
    {
        SingleTouchDown,
        SingleTouchUp,
        SingleTouchClick,
        DoubleTouches,
        TouchInputChange
    }
}
