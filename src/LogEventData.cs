/// <summary>
/// Plain data pairing a tile with a log message string.
/// </summary>
public class LogEventData
{
    public Tile entity;
    public string logMessage;
}
