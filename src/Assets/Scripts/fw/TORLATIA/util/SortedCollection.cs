using System.Collections.Generic;
namespace TORLATIA.Util
{
    /**
     * set kept in order by the items' CompareTo; Min is the first item.
     */
    public class SortedCollection<T> : SortedSet<T>
    {
    }
}
