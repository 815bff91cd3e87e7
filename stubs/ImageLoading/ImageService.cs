/*
 * Plain stand-in for the image-loading library (lives under stubs/, see README): the global
 * service the platform code initializes with the app's configuration (the HttpClient that carries
 * the account's authorization), which it keeps.
 */
using System.Net.Http;
using FFImageLoading.Config;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration;
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; }
    }
}
