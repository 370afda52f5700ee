/*
 * Two-value enum marking shared content as image or video, zero and one.
 */
namespace garmeLin
{
    public enum ShareContentType
    {
        Image,
        video
    }
}
