/*
 * Sets up the image service through one asynchronous call.
 */
using System.Threading.Tasks;

namespace LMS.Interfaces
{
    public interface IImageService
    {
        Task InitImageService();
    }
}
