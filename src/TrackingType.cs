/*
 * Two tracking modes: Dev is 0 and the default, Real is 1.
 */
namespace Quaretra
{
#pragma warning disable 1591
    public enum TrackingType
    {
        Dev = 0,
        Real
    }
#pragma warning restore 1591
}
