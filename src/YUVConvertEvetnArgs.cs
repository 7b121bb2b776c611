/*
 * An event argument type that adds no data to EventArgs.
 */
using System;

namespace ThridLibray
{
    internal class YUVConvertEvetnArgs : EventArgs
    {
    }
}
