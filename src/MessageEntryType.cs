/// <summary>
/// Kinds of message in the message panel; each has an icon of the same name.
/// </summary>
public enum MessageEntryType
{
    Default,
    Notify,
    Battle,
    TownCapture,
    Alliance
}
