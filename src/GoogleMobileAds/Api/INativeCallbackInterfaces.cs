namespace GoogleMobileAds.Api
{
}
