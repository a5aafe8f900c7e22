/*
 * Turns an event severity into display text by choosing one of the statically imported IAStorUI
 * members and converting it with the given culture, or with the current culture when none is
 * passed.
 */
using static L10N.IAStorUI;
using System.Globalization;

namespace IAStorCommon.DataConverters
{
    /// <summary>
    /// Extends the notification logging types to provide more display-level options.
    /// </summary>
    public static class NotificationConverters
    {
        public static string NotificationSeverityToString(this EventSeverity notificationType, CultureInfo culture = null)
        {
            // Any severity other than the three listed falls back to UT_1_0_58.
            return notificationType switch
            {
                EventSeverity.Information => U_3_0_21.ToString(culture ?? CultureInfo.CurrentCulture),
                EventSeverity.Warning => UT_3_0_13.ToString(culture ?? CultureInfo.CurrentCulture),
                EventSeverity.Error => UT_3_0_14.ToString(culture ?? CultureInfo.CurrentCulture),
                _ => UT_1_0_58.ToString(culture ?? CultureInfo.CurrentCulture)
            };
        }
    }
}
