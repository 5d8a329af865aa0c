using DRAVOLIN;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, or whose own object may be inactive or
/// destroyed before the coroutine ends. Kept across scene loads.
/// </summary>
public class CoroutineManager : Singleton<CoroutineManager>
{
}
