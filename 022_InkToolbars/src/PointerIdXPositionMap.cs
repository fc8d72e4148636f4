/*
 * Maps an integer pointer id to a double x position.
 */
using System.Collections.Generic;

namespace InkToolbars
{
    class PointerIdXPositionMap : Dictionary<int, double>
    {
    }
}
