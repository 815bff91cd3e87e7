using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public partial class LoadingIndicator : ContentView
    {
        public LoadingIndicator()
        {
            InitializeComponent();
        }

        private void StartAnimation()
        {
            var num = 0;
            var dots = "...";
            LoadingLabel.Animate("changeTextAnimation", v => { LoadingLabel.Text = dots.Substring(0, num); }, 0, 1, 16, 300, null,
                (f, b) => {
                    num++;
                    if (num == 4) {
                        num = 0;
                    }
                }, () => IsLoading);
        }

        public bool IsLoading {
            get { return (bool) GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof (bool),
            typeof (LoadingIndicator), false, BindingMode.OneWay, null, OnLoadingChanged);

        static void OnLoadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LoadingIndicator) bindable;
            control.ActivityIndicator.IsRunning = (bool)newValue;
            if (!(bool)oldValue && (bool)newValue) {
                control.StartAnimation();
            }
        }
    }
}
