/*
 * Tells home organizations from business ones. Home comes first, so it is the default value.
 */
namespace ARPTray.ViewModel
{
    public enum OrganizationTypes
    {
        Home,
        Business
    }
}
