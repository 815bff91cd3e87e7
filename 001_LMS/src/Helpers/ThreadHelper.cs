using System;

namespace LMS.Helpers
{
    /// <summary>
    /// Remembers the main thread's id, given at start-up, to tell whether code runs on it.
    /// </summary>
    public static class ThreadHelper
    {
        private static int _mainThreadId;

        public static void Initialize(int mainThreadId)
        {
            _mainThreadId = mainThreadId;
        }

        public static bool IsOnMainThread
        {
            get { return Environment.CurrentManagedThreadId == _mainThreadId; }
        }
    }
}
