using System;
using System.IO;

namespace LMS.Tests
{
    /// <summary>
    /// A fresh HOME for one test, with the Documents folder that the app's data goes to (on .NET the
    /// documents folder is $HOME/Documents, and it is "" when that folder is missing); the old HOME comes back after.
    /// </summary>
    public sealed class TestHome : IDisposable
    {
        readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");

        public string Path { get; } = Directory.CreateTempSubdirectory("lms-test-").FullName;

        public TestHome()
        {
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(Path, true);
        }
    }
}
