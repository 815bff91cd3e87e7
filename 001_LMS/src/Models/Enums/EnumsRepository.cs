/*
 * Course download and progress states, and a choice between on-premises and cloud web services.
 */
namespace LMS.Models.Enums
{
    public enum CourseDownloadStatusEnum
    {
        CannotDownload = 0, CanDownload = 1, Downloaded = 2, Downloading = 3, NonScorm = 4
    }

    public enum CourseStatusEnum
    {
        Completed = 0, InProgress = 1, NotStarted = 2, Locked = 3
    }

    public enum WebServiceTypeEnum
    {
        OnPremService = 0, CloudService = 1
    }
}
