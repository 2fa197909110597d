namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender of a user for ad-targeting purposes.
    /// </summary>
    public enum Gender
    {
        // The user's gender is unknown. This is the default value if it was never explicitly set.
        Unknown,

        // The user is male.
        Male,

        // The user is female.
        Female
    }
}
