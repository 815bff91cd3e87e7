/*
 * The launcher under stubs/ (see README): where Android would start the app, it starts it on the
 * text device and relays stdin, one command a line, printing the screen after each. The main
 * thread keeps pumping its queue while stdin is read on a background thread.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.OS;

namespace Launcher
{
    public static class Program
    {
        public static int Main()
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            var echo = Console.IsInputRedirected;
            using (var device = new TextDevice(Console.Out))
            {
                try
                {
                    device.Start();
                    reader.Start();
                    while (!device.IsFinished && !lines.IsCompleted)
                    {
                        if (lines.TryTake(out var command))
                        {
                            if (echo)
                                Console.WriteLine("$ " + command);
                            device.Execute(command);
                        }
                        else
                        {
                            MainLooper.Instance.RunOne(TimeSpan.FromMilliseconds(50));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As Android does with an unhandled exception: the app stops.
                    Console.Error.WriteLine("The app has stopped: " + ex);
                    return 1;
                }
            }
            return 0;
        }
    }
}
