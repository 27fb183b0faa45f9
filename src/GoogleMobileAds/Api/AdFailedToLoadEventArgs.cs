namespace GoogleMobileAds.Api {
using System;

    /// <summary>
    /// Represents arguments associated with an <see cref="AdFailedToLoadEventArgs" /> event.
    /// </summary>
  public class AdFailedToLoadEventArgs : EventArgs {
    /// <summary>
    /// Gets the ad failure message.
    /// </summary>
    /// <value>The message.</value>
    public string Message { get; set; }
  }
}
