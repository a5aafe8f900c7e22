namespace IAStorCommon.DataConverters
{
    /// <summary>
    /// Provides set of functions to determine the display value of bytes.
    /// </summary>
    public static class ByteValueConverters
    {
        /// <summary>
        /// Provides the converted number from bytes to Gibibytes rounded to 2 decimal places.
        /// </summary>
        /// <param name="bytes"></param>
        public static double ConvertBytesToGibiBytesWithDetails(ulong bytes)
            => Math.Round(bytes / (double)Constants.OneGigabyte, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Provides the converted number from bytes to Mebibytes rounded to 2 decimal places.
        /// </summary>
        /// <param name="bytes"></param>
        public static ulong ConvertBytesToMebiBytes(ulong bytes)
            => checked((ulong)Math.Round(bytes / Constants.Megabyte, 2, MidpointRounding.AwayFromZero));
    }
}
