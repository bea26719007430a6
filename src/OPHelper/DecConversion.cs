/*
 * Declares DecConversion as an empty internal class with no members.
 */
namespace OPHelper
{
    internal class DecConversion
    {
    }
}
