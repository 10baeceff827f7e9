/*
 * Gender values that can be attached to an ad request for targeting and privacy information.
 */
namespace GoogleMobileAds.Api
{
    using Common;

    /// <summary>
    /// Gender specifications.
    /// </summary>
    /// <remarks>
    /// Used in conjunction with a <see cref="AdRequest.Builder"/> to define the legally mandated
    /// information for European privacy requirements, and with <see cref="AdRequest"/> to define
    /// demographic information with regard to mediation networks.
    /// </remarks>
    public enum Gender
    {
        /// <summary>
        /// Unknown is the first member, with value 0, so an unset Gender field holds it.
        /// </summary>
        Unknown, // The gender for this request has not been specified.
               
        Male, // All relevant ad networks will be considered gender male.
               
        Female // All relevant ad networks will be considered gender female.
    }
}
