namespace DoPatch.Data
{
    /// <summary>
    /// 下載流程的種類，決定下載路徑與要更新的CRC表格。
    /// </summary>
    public enum DownloadType
    {
        /// <summary>
        /// None is the value an unset field of this type holds.
        /// </summary>
        None,
        FirstDownload,
        PatchDownload,
        UnityDownload,
        PackageSourceDownload,
        NormalDownload,
        DoDownload
    }
}
