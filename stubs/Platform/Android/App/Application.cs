/*
 * Part of the plain Android stand-in (see README): the app's process-wide context.
 */
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();

        public override Context ApplicationContext => this;
    }
}
