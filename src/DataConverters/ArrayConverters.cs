using L10N.CultureSupport;
using System.Globalization;

namespace IAStorCommon.DataConverters
{
    /// <summary>
    /// Provides set of functions to determine the display values for drive array data, if applicable.
    /// </summary>
    public sealed class ArrayConverters
    {
        /// <summary>
        /// Displays the free size of a RAID Volume.
        /// </summary>
        /// <param name="freeSize"></param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDisplayFreeSize(ulong freeSize, CultureInfo culture = null)
        {
            // The null-coalescing assignment replaces the culture parameter, so the resource
            // lookup below and the number formatting both use the resolved culture instead of
            // null.
            culture ??= CultureInfo.CurrentCulture;
            // The size is rounded to two decimals in gibibytes before it is formatted, so
            // 1,610,612,736 bytes gives 1.5 and is shown as "1.50" with grouping digits, e.g.
            // "1,024.00" for 1 TiB.
            return string.Format(culture, ResourceManagerUI.GetString("UT_1_0_54", culture),
                       ByteValueConverters.ConvertBytesToGibiBytesWithDetails(freeSize).ToString("#,##0.00", culture));
        }

        /// <summary>
        /// Displays the total size of a RAID Volume.
        /// </summary>
        /// <param name="totalSize"></param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDisplayTotalSize(ulong totalSize, CultureInfo culture = null)
        {
            // This uses the same resource and the same "#,##0.00" pattern as the free size, so
            // free and total sizes of a volume always show the same precision.
            culture ??= CultureInfo.CurrentCulture;
            return string.Format(culture, ResourceManagerUI.GetString("UT_1_0_54", culture),
                ByteValueConverters.ConvertBytesToGibiBytesWithDetails(totalSize).ToString("#,##0.00", culture));
        }

        /// <summary>
        /// Displays the volume write cache enabled status.
        /// </summary>
        /// <param name="isWriteCacheEnabled"></param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetWriteCacheDisplay(bool isWriteCacheEnabled, CultureInfo culture = null)
        {
            // A null culture is resolved here so that both resource lookups use the current
            // culture.
            culture ??= CultureInfo.CurrentCulture;

            return isWriteCacheEnabled
                ? ResourceManagerUI.GetString("UT_1_0_82", culture)
                : ResourceManagerUI.GetString("UT_1_0_83", culture);
        }
    }
}
