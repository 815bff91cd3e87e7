/*
 * Part of the plain Android stand-in (see README): the manifest entries an activity declares in code.
 */
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Xamarin.Android's ActivityAttribute also offers Name, Exported, ScreenOrientation and more;
    /// only these six properties exist here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataHosts { get; set; }
        public string DataPath { get; set; }
    }
}
