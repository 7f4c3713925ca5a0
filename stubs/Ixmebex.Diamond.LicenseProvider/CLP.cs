// Stand-in for the maker's licence provider CLP (Ixmebex.Diamond.LicenseProvider), which is not available.
// It always refuses: no licence is ever granted, so LicenseManager.Validate throws LicenseException.
using System;
using System.ComponentModel;

namespace Ixmebex.Diamond.LicenseProvider
{
    public class CLP : System.ComponentModel.LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
                throw new LicenseException(type, instance, "No licence is available for " + type.Name + ".");
            return null;
        }
    }
}
