namespace GoogleMobileAds.Api {
using System;

    /// <summary>
    /// Represents arguments associated with a custom native ad event.
    /// </summary>
  public class CustomNativeEventArgs : EventArgs {
    /// <summary>
    /// Gets the custom native ad.
    /// </summary>
    /// <value>The native ad.</value>
     public CustomNativeTemplateAd nativeAd { get; set; }
  }
}
