/*
 * Names the states a project download can be in, numbered by declaration order from zero.
 */
namespace Runner.Core.Models.Statuses
{
    public enum ProjectDownloadStatus
    {
        /// <summary>
        /// Unknown is 0, the default value.
        /// </summary>
        Unknown,
        NotDownloaded,
        DownloadedActual,
        DownloadedNotActual,
        Downloading,
        Active,
        ActualAndDownloaded,
        Download,
        DownloadError,
        Downloaded,
        InWork,
        NotActualButDownloaded,
        NotFoundOnHub,
        OutdatedVersion,
        PreDownload,
        Queue,
        Uploaded

    }
}
