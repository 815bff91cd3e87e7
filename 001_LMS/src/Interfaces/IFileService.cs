/*
 * Handles SCORM package files: saving an archive from a stream, extracting it into a per-SCORM
 * temp folder, reading its manifest and removing packages.
 */
using System.IO;

namespace LMS.Interfaces
{
	public interface IFileService
	{
        string GetFullTempPath(int scormId);
		string SaveInTempDirectory(string content, int scormId);
		bool SaveScormPackage(Stream packageStream, string archiveName);
		bool CreateDirectory(string path);
		string GetManifest(int scormId);
		bool ExtractArchiveToTempFolder(string archivePath, int scormId);
		void RemoveScormPackage(string path);
	}
}
