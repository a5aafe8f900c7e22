namespace IAStorCommon.Interfaces;

/// <summary>
/// An interface for binding SSI_Managed.Array Array instances to.
/// </summary>
public interface IArrayViewModel
{
    /// <summary>
    /// Gets FreeSize.
    /// </summary>
    string FreeSize { get; }

    /// <summary>
    /// Gets a value indicating whether this volumes Write-Back cache is enabled.
    /// </summary>
    string IsWriteCacheEnabled { get; }

    /// <summary>
    /// Gets the model this instance represents.
    /// </summary>
    SSI_Managed.Array Model { get; }

    /// <summary>
    /// Gets Name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets TotalSize.
    /// </summary>
    string TotalSize { get; }
}
