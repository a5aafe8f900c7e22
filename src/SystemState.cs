namespace IAStorCommon;

/// <summary>
/// The IASIW system state.
/// </summary>
public enum SystemState
{
    /// <summary>
    /// No warning events have occurred.
    /// </summary>
    Normal = 0,

    /// <summary>
    /// A warning event has occurred.
    /// </summary>
    Warning,

    /// <summary>
    /// An error event has occurred.
    /// </summary>
    Error,

    /// <summary>
    /// When motherboard is not an Intel OEM mother board, trial state is started.
    /// </summary>
    TrialStarted,

    /// <summary>
    /// When the MRT trial state has ended.
    /// </summary>
    TrialExpired,
}
