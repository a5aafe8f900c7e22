using static Components.SupportedHardware;
using L10N.CultureSupport;
using SSI_Managed;
using System.Globalization;

namespace IAStorCommon.DataConverters
{
    /// <summary>
    /// Provides associated values when it comes to a controller's data.
    /// </summary>
    public static class ControllerConverters
    {
        /// <summary>
        /// Friendly name obtained from the controller's unique hexadecimal representing the silicon of the PCH the array controller is part of.
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string ControllerDeviceIdToFriendlyName(this Controller controller, CultureInfo culture = null)
            => ControllerDeviceIdToFriendlyName(controller.DeviceId, culture);

        /// <summary>
        /// Friendly name obtained from the controller's unique hexadecimal representing the silicon of the PCH the array controller is part of.
        /// </summary>
        /// <param name="management">The library handling communication with DAL (datalayer), where several lookup tables exist.</param>
        /// <param name="drive">This drive receives the identifier of the controller.</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string ControllerDeviceIdToFriendlyName(this StorageManagementBase management, Drive drive, CultureInfo culture = null)
            => ControllerDeviceIdToFriendlyName(management.ControllerGuidToDeviceId[drive.ControllerId], culture);

        /// <summary>
        /// Friendly name obtained from the controller's unique hexadecimal representing the silicon of the PCH the array controller is part of.
        /// </summary>
        /// <param name="deviceId">The unique hexadecimal representing the silicon of the PCH the array controller is part of.</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string ControllerDeviceIdToFriendlyName(ushort deviceId, CultureInfo culture = null)
            => SupportedControllers.ContainsKey(deviceId)
                ? SupportedControllers[deviceId]
                : ResourceManagerUI.GetString("UT_1_0_58", culture);

        /// <summary>
        /// The unique, 4-byte hexadecimal representing the silicon of the PCH the array controller is part of.
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string GetControllerDeviceIdDisplay(this Controller controller, CultureInfo culture = null)
            => string.Format(culture ?? CultureInfo.CurrentCulture, "{0:X}", controller.DeviceId);

        /// <summary>
        /// The unique hexadecimal representing the hardware revision of the controller.
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string GetControllerHardwareRevisionDisplay(this Controller controller, CultureInfo culture = null)
            => controller.HardwareRevision.ToString(culture ?? CultureInfo.CurrentCulture);

        /// <summary>
        /// The hardware SKU mode of the controller.
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string GetControllerHardwareSkuModeDisplay(this Controller controller, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentCulture;

            // Only VMD controllers carry a SKU mode. The cast in the other branch is reached only
            // when the type check passes, so other controller types never get cast.
            if (controller.Type != ssi_controller_type.ssi_controller_type_vmd)
            {
                return ResourceManagerUI.GetString("UT_1_0_58", culture);
            }
            else  // Premium Mode: Update based on NonProduction flag 
            {
                // A premium controller flagged non-production is checked before the switch. This
                // literal text is returned instead of the localized premium text, and it is never
                // translated.
                if (((VmdController)controller).SkuMode == ssi_sku_mode.ssi_sku_mode_premium &&
                    ((VmdController)controller).NonProduction)
                {
                    return "Premium - for evaluation only";
                }
                // Every SKU mode that has no entry in this switch shows the same resource text as
                // a controller that is not VMD.
                return ((VmdController)controller).SkuMode switch
                {
                    ssi_sku_mode.ssi_sku_mode_standard => ResourceManagerUI.GetString("UT_5_0_4", culture),
                    ssi_sku_mode.ssi_sku_mode_advanced => ResourceManagerUI.GetString("UT_5_0_5", culture),
                    ssi_sku_mode.ssi_sku_mode_premium => ResourceManagerUI.GetString("UT_5_0_6", culture),
                    ssi_sku_mode.ssi_sku_mode_custom => ResourceManagerUI.GetString("UT_5_1_0", culture),  //CUSTOM SKU
                    ssi_sku_mode.ssi_sku_mode_optane_only => ResourceManagerUI.GetString("UT_8_2_0", culture), //Optane Only SKU
                    _ => ResourceManagerUI.GetString("UT_1_0_58", culture)
                };
            }
        }

        /// <summary>
        /// Whether or not RAID on Chip functionality is offered.
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string GetControllerRohiDisplay(this Controller controller, CultureInfo culture = null)
            => controller.RohiEnabled ? ResourceManagerUI.GetString("UT_1_0_99", culture) : ResourceManagerUI.GetString("UT_3_0_38", culture);

        /// <summary>
        /// Type of Interface of the Array Controller
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string GetControllerTypeDisplay(this Controller controller, CultureInfo culture = null)
        {
            // A null culture is resolved here. Controller types other than RSTe and VMD fall back
            // to the same resource as an unknown value.
            culture ??= CultureInfo.CurrentCulture;

            return controller.Type switch
            {
                ssi_controller_type.ssi_controller_type_rste => ResourceManagerUI.GetString("UT_3_0_2", culture),
                ssi_controller_type.ssi_controller_type_vmd => ResourceManagerUI.GetString("UT_5_0_0", culture),
                _ => ResourceManagerUI.GetString("UT_1_0_58", culture)
            };
        }

        /// <summary>
        /// The unique, 4-byte hexadecimal representing the PCI Vendor ID assigned to the array controller.
        /// </summary>
        /// <param name="controller">An instance representing the controller</param>
        /// <param name="culture">An optional culture for converting the passed in controller</param>
        public static string GetControllerVendorIdDisplay(this Controller controller, CultureInfo culture = null)
            => string.Format(culture ?? CultureInfo.CurrentCulture, "{0:X}", controller.VendorId);
    }
}
