/*
 * Orders address cells by the integer key from AddressAsNumber, ascending, so cells whose address
 * maps to no known form (key -1) sort first; a null cell throws ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Ixmebex.UI
{
    public class CellComparer : IComparer<AddressCell>
    {
        public int Compare(AddressCell a, AddressCell b)
        {
            if (a == null || b == null)
            {
                throw new ArgumentException();
            }
            int iA = a.AddressAsNumber();
            int iB = b.AddressAsNumber();
            if (iA < iB)
            {
                return -1;
            }
            else if (iA > iB)
            {
                return 1;
            }
            return 0;
        }
    }
}
