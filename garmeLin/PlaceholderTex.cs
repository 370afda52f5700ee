/*
 * Single-member enum whose only value, None, equals zero by default.
 */
namespace garmeLin
{
    public enum PlaceholderTex
    {
        None,
    }
}
