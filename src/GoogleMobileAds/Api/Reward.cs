namespace GoogleMobileAds.Api {
using System;

    /// <summary>
    /// Represents a reward that a user receives for engaging with rewarded ad.
    /// </summary>
    public class Reward : EventArgs {
        /// <summary>
        /// Gets the reward type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set;}

        /// <summary>
        /// Gets the reward amount.
        /// </summary>
        /// <value>The amount.</value>
        public double Amount { get; set;}
    }
}
