/*
 * Defines the Windows product types as numbers, and an extension method that turns each into
 * lowercase display text.
 */
namespace Renvirix.Utils
{
    public enum WinProductType
    {
        Unknown = 0,
        Workstation = 1,
        DomainController = 2,
        Server = 3
    }

    public static class WinProductTypeEnum
    {
        public static string GetDisplayString(this WinProductType productType)
        {
            string productTypeString;

            if (productType == WinProductType.DomainController)
            {
                productTypeString = "domain controller";
            }
            else
            {
                // Other values use the lowercased member name, so Server gives "server"; a value
                // with no member, such as 7, gives "7".
                productTypeString = productType.ToString().ToLower();
            }

            return productTypeString;
        }
    }
}
