namespace garmeLin
{
    //音频播放方式
    public enum AudioPlayType
    {
        PlayAndPause,
        RePlay,
        Stop
    }
}
