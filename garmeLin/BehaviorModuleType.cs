namespace garmeLin
{
    //按钮行为类型
    public enum BehaviorModuleType
    {
        ShowImage,
        PlayAudioClip,
        PlayVideo,
        OpenUrl,
        Close
    }
}
