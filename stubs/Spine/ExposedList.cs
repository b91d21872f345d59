// Stand-in for Spine.ExposedList<T> (Spine runtime): the runtime's list type.
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : List<T>
    {
    }
}
