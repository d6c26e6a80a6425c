/*
 * Declares TextureHelper as an internal class that has no members.
 */
namespace Utilities.Managers
{
    internal class TextureHelper
    {
    }
}
