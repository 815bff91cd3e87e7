/*
 * Applies an FFImageLoading configuration through platform code.
 */
using FFImageLoading.Config;

namespace LMS.Interfaces
{
    public interface IPlatformImageService
    {
        void InitImageService(Configuration configuration);
    }
}
