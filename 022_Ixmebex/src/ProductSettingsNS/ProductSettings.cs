/*
 * Tells which product is running by searching the entry assembly's product name for fixed text;
 * each check reads the attribute again on every call.
 */
using System.Reflection;

namespace ProductSettingsNS
{
    /// <summary>
    /// Which product the running program is, read from its entry assembly's product name.
    /// </summary>
    public static class ProductSettings
    {
        static string ProductName()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            // With no entry assembly or no product attribute, the name is empty, so both checks
            // return false.
            object[] attributes = assembly == null ? new object[0] : assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            return attributes.Length > 0 ? ((AssemblyProductAttribute)attributes[0]).Product : string.Empty;
        }

        public static bool IsMarksman()
        {
            // A case-sensitive substring match, so "MARKSMAN" would not count.
            return ProductName().Contains("Marksman");
        }

        public static bool IsRanger2Pro()
        {
            return ProductName().Contains("Ranger 2 Pro");
        }
    }
}
