namespace AlveTro.Commander
{
    /// <summary>
    /// Persistent settings data
    /// </summary>
    public class SettingsData
    {
        /// <summary>
        /// Property of <see cref="SkyPAOffset_PleiadesDialog"/>. Specifies the the difference between the calculated PA, using the coordinates at the time, and the desired final PA.
        /// This is necessary as you will expect PA = 90 (North is up) to be an initial vector of 0 degrees. The calculated PA at <see cref="SkyPAOffset_PleiadesDialog"/> is -93.138 and near the
        /// peak of the Pleiades, and will be something else entirely the other time. By storing this offset, we can normalize the results to get the behavior we expect.
        /// </summary>
        public int SkyPAOffsetDegrees { get; set; }

        /// <summary>
        /// Property of <see cref="SkyPAOffset_PleiadesDialog"/>. Specifies the the difference between the calculated PA, using the coordinates at the time, and the desired final PA.
        /// This is necessary as you will expect PA = 90 (North is up) to be an initial vector of 0 degrees. The calculated PA at <see cref="SkyPAOffset_PleiadesDialog"/> is -93.138 and near the
        /// peak of the Pleiades, and will be something else entirely the other time. By storing this offset, we can normalize the results to get the behavior we expect.
        /// </summary>
        public int SkyPAOffsetMinutes { get; set; }

        /// <summary>
        /// Property of <see cref="SkyPAOffset_PleiadesDialog"/>. Specifies the the difference between the calculated PA, using the coordinates at the time, and the desired final PA.
        /// This is necessary as you will expect PA = 90 (North is up) to be an initial vector of 0 degrees. The calculated PA at <see cref="SkyPAOffset_PleiadesDialog"/> is -93.138 and near the
        /// peak of the Pleiades, and will be something else entirely the other time. By storing this offset, we can normalize the results to get the behavior we expect.
        /// </summary>
        public float SkyPAOffsetSeconds { get; set; }

    }
}
