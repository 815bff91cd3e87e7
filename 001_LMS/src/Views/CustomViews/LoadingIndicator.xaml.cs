/*
 * Shows a loading state driven by IsLoading: each change toggles the spinner, and a false-to-true
 * change starts a repeating label animation that ends once IsLoading turns false.
 */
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
            var dotCount = 0;
            var dots = "...";
            // Each 300 ms pass shows the first dotCount dots, then the finish callback advances
            // the count, so the text cycles "", ".", "..", "..." while IsLoading stays true.
            LoadingLabel.Animate("changeTextAnimation", v => { LoadingLabel.Text = dots.Substring(0, dotCount); }, 0, 1, 16, 300, null,
                (f, b) => {
                    dotCount++;
                    if (dotCount == 4) {
                        dotCount = 0;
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
            // Starting only on a false-to-true change keeps a second loop from running beside one
            // already going.
            if (!(bool)oldValue && (bool)newValue) {
                control.StartAnimation();
            }
        }
    }
}
