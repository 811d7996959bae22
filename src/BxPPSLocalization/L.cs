/*
 * Holds user-facing message texts; so far only the quantity check's.
 */
namespace BxPPSLocalization
{
    public static class L
    {
        public static string QuantityMustBeGreaterThanZero => "The quantity must be greater than zero.";
    }
}
