namespace BelmeRio
{
    /// <summary>
    /// 热更状态
    /// </summary>
    public enum UpdateState
    {
        None,
        CheckVersion,
        Downloading,
        Extracting,
        Complete,
        Failed
    }
}
