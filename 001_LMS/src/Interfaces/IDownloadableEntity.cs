/*
 * Marks an entity that carries a settable download status.
 */
using LMS.Models.Enums;

namespace LMS.Interfaces
{
	public interface IDownloadableEntity
	{
		CourseDownloadStatusEnum DownloadStatus { get; set; }
	}
}
