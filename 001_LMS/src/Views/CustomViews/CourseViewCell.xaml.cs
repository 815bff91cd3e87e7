/*
 * A list row for one course. It watches its bound course and asks the list to redraw it when the
 * course's status, expanded state or loading flag changes.
 */
using System;
using System.ComponentModel;
using LMS.ViewModels;
using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public partial class CourseViewCell : ViewCell
    {
        /// <summary>
        /// Raised when the row changes its look in place (status, expand arrow, loading), so the list redraws it
        /// </summary>
        public event EventHandler OnReloadItemRequested;

        private CourseViewModel _course;

        public CourseViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Unsubscribing first stops a recycled cell from reacting to a course it no longer
            // shows, and lets that course drop the handler.
            if (_course != null)
            {
                _course.PropertyChanged -= CourseOnPropertyChanged;
            }

            // Any other binding context leaves the cell watching no course.
            _course = BindingContext as CourseViewModel;

            if (_course != null)
            {
                _course.PropertyChanged += CourseOnPropertyChanged;
            }
        }

        private void CourseOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(CourseViewModel.CourseStatus):
                case nameof(CourseViewModel.IsExpanded):
                case nameof(CourseViewModel.IsLoading):
                    OnReloadItemRequested?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }
    }
}
