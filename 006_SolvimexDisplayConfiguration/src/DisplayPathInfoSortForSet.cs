/*
 * The comparison half of DisplayPathInfoSortForSet (DisplayTools.cs holds its fields and
 * constructors): paths are grouped by adapter path, then ordered by source ID, ascending by
 * default, so the path with the lowest source ID comes first.
 */
using System.Collections.Generic;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Configuration
{
    internal partial class DisplayPathInfoSortForSet : IComparer<DisplayPathInfo>
    {
        public int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            if (x.AdapterDevicePath != y.AdapterDevicePath)
            {
                return string.Compare(x.AdapterDevicePath, y.AdapterDevicePath);
            }
            if (x.SourceID == y.SourceID)
                return 0;
            if (x.SourceID > y.SourceID)
                return rightvalue;
            return leftvalue;
        }
    }
}
