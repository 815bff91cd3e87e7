/*
 * Part of the plain Android stand-in (see README): the base of every Java-bound object. Dispose
 * releases nothing here; subclasses override Dispose(bool) as they do on Android.
 */
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }
}
