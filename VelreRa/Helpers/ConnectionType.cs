/*
 * Network connection kinds as bit flags; None is zero, so Mobile | Roaming is 6.
 */
using System;

namespace VelreRa.Helpers
{
    [Flags]
    public enum ConnectionType
    {
        None = 0,
        Wifi = 1,
        Mobile = 2,
        Roaming = 4
    }
}
