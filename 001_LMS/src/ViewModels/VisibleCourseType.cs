/*
 * Course categories a view can select for display.
 */
namespace LMS.ViewModels
{
    public enum VisibleCourseType
    {
        CurrentTraining,
        All,
        Completed,
        InProgress,
        Downloaded,
        Pending,
        Ended
    }
}
