/// <summary>
/// Look of a capture point model on the clan war map.
/// </summary>
public enum CapturePointVisualModelType
{
}
