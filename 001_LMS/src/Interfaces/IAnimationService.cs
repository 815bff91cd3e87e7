/*
 * Exposes a settable flag that turns animations on or off.
 */
namespace LMS.Interfaces
{
    public interface IAnimationService
    {
        bool IsAnimationEnabled { get; set; }
    }
}
