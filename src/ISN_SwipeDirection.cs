/// <summary>
/// Direction of a swipe; the native side sends its number.
/// </summary>
public enum ISN_SwipeDirection
{
    Left,
    Right,
    Up,
    Down
}
