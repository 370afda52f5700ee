namespace garmeLin
{
    //音效类型
    public enum AudioType
    {
        OnClick
    }
}
