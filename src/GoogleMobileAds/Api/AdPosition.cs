/*
 * Lists the anchor points where an ad view can be placed. Top is the first member, so it is the
 * default value of an unset AdPosition.
 */
namespace GoogleMobileAds.Api
{
    using Common;

    /// <summary>
    /// The position of an ad. This is used when the
    /// <see cref="AdSize.SmartBanner"/> is being used to create an ad view. Pass the
    /// desired position to the ad view's constructor. For instance, <see cref="Top"/> will
    /// anchor the ad view to the top of the screen, <see cref="BottomLeft"/> to the bottom left
    /// corner, etc.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Members take implicit values 0 to 6 in declaration order, so reordering them changes any
        /// stored or passed numeric value.
        /// </summary>
        Top, // Top-center of the hosting view.
        Bottom, // Bottom-center of the hosting view.
        TopLeft, // Top-left corner of the hosting view.
        TopRight, // Top-right corner of the hosting view.
        BottomLeft, // Bottom-left corner of the hosting view.
        BottomRight, // Bottom-right corner of the hosting view.
        Center // Center of the hosting view.
    }
}
