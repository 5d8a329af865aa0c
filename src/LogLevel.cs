/// <summary>
/// Severity of a device log sent to the server (sent by name).
/// </summary>
public enum LogLevel
{
	FATAL
}
