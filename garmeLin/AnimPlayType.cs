namespace garmeLin
{
    //动画播放方式
    public enum AnimPlayType
    {
        Play,
        Stop,
        Continue,
        RePlay,
        StopContinue,
        Condition,
        InvertCondition
    }
}
