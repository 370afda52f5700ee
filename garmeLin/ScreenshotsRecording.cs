/*
 * Two-value enum choosing between screenshots and recording, numbered zero and one.
 */
namespace garmeLin
{
    public enum ScreenshotsRecording
    {
        Screenshots,
        Recording,
    }
}
