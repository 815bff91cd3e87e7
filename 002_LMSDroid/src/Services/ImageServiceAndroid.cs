/*
 * Passes the shared configuration to FFImageLoading's global ImageService singleton, so it applies
 * to all later image loads.
 */
using FFImageLoading;
using FFImageLoading.Config;
using LMS.Interfaces;

namespace LMS.Droid.Services
{
    public class ImageServiceAndroid : IPlatformImageService
    {
        public void InitImageService(Configuration configuration)
        {
            ImageService.Instance.Initialize(configuration);
        }
    }
}
