namespace IAStorCommon.Interfaces;

/// <summary>
/// An interface for binding SSI_Managed.Controller instances to.
/// </summary>
public interface IControllerViewModel
{
    /// <summary>
    /// Gets the controller friendly name.
    /// </summary>
    string ControllerFriendlyName { get; }

    /// <summary>
    /// Gets the controller type display.
    /// </summary>
    string ControllerTypeDisplay { get; }

    /// <summary>
    /// Gets the device ID display.
    /// </summary>
    string DeviceIdDisplay { get; }

    /// <summary>
    /// Gets the hardware revision display.
    /// </summary>
    string HardwareRevisionDisplay { get; }

    /// <summary>
    /// Gets the hardware SKU mode display.
    /// </summary>
    string HardwareSkuModeDisplay { get; }

    /// <summary>
    /// Gets the model this instance represents.
    /// </summary>
    SSI_Managed.Controller Model { get; }

    /// <summary>
    /// Gets the vendor ID display.
    /// </summary>
    string VendorIdDisplay { get; }
}
