namespace garmeLin
{
    //开关方式
    public enum BtnOpenCloseType
    {
        ActiveSelf,
        Fade
    }
}
