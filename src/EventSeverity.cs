namespace IAStorCommon;

/// <summary>
/// Severity levels for IAStor events.
/// </summary>
public enum EventSeverity
{
    /// <summary>
    /// No event has occurred.
    /// </summary>
    None = 0,

    /// <summary>
    /// Information.
    /// </summary>
    Information,

    /// <summary>
    /// Warning.
    /// </summary>
    Warning,

    /// <summary>
    /// Error.
    /// </summary>
    Error,
}
