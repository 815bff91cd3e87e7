/*
 * Holds a settable flag telling whether animations are enabled, and nothing else.
 */
using LMS.Interfaces;

namespace LMS.Droid.Services
{
    public class AnimationService : IAnimationService
    {
        public bool IsAnimationEnabled { get; set; }
    }
}
