namespace SyteVia.Common.FileDownloader
{
    /// <summary>
    /// The culture that downloads run under.
    /// </summary>
    public interface IDownloaderConfig
    {
        string Culture { get; set; }

        bool SetThreadCulture();
    }
}
