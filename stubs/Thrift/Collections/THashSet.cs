// Stand-in for the Apache Thrift C# library: the set type generated code uses for set<> fields.
// Generated files import Thrift.Collections whether or not they hold a set.
using System.Collections.Generic;

namespace Thrift.Collections
{
    /// <summary>
    /// A hash set, as generated code declares set fields.
    /// </summary>
    public class THashSet<T> : HashSet<T>
    {
    }
}
