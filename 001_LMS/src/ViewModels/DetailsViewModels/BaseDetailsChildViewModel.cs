/*
 * Holds the bindable state of one row in a details page list: status icon, name, disabled flag,
 * progress bar bounds and a refreshing flag, each raising change notifications through
 * SetProperty. A subclass such as TrainingPlanCourseViewModel fills these values and assigns
 * OpenCommand; the base sets neither.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LMS.ViewModels.DetailsViewModels
{
    public abstract class BaseDetailsChildViewModel : ViewModelBase
    {
        private Rectangle _progressFrame;
        private bool _isRefreshing;

        public ICommand OpenCommand { get; set; }

        #region Bind

        private string _statusImage;
        public string StatusImage
        {
            get { return _statusImage; }
            set { SetProperty(ref _statusImage, value); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private bool _isDisabled;
        public bool IsDisabled
        {
            get { return _isDisabled; }
            set { SetProperty(ref _isDisabled, value); }
        }

        /// <summary>
        /// TrainingPlanCourseViewModel sets this to (0, 0, fraction, 1), where the width is the
        /// course's completion fraction.
        /// </summary>
        public Rectangle ProgressFrame
        {
            get { return _progressFrame; }
            set { SetProperty(ref _progressFrame, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        } 

        #endregion
    }
}
