/*
 * Icons a campaign can show; None is used for icon numbers the view model does not map.
 */
namespace IpnClient.ViewModel
{
    public enum IpnIcon
    {
        None = 0,
        Logo = 1,
        Education = 2,
        Ransomware = 3,
        Sale = 4
    }
}
