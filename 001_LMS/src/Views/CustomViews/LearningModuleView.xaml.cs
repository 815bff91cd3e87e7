/*
 * Greys out the view whenever its binding context's IsDisabled is true, using data triggers added
 * in code: off Android the grid and absolute layout drop to 0.44 opacity, while on Android the
 * grid gets a grey background instead.
 */
using FFImageLoading.Forms;
using LMS.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LMS.Views.CustomViews
{
    public partial class LearningModuleView : ContentView
    {
        public LearningModuleView()
        {
            // Must run first, since it loads the XAML that provides GridLayout and AbsoluteLayout.
            InitializeComponent();

            DataTrigger dt = new DataTrigger(typeof(Grid));
            dt.Value = true;
            dt.Binding = new Binding("IsDisabled");
            dt.Setters.Add(Device.OS != TargetPlatform.Android ? new Setter { Property = Grid.OpacityProperty, Value = 0.44 } : new Setter { Property = Grid.BackgroundColorProperty, Value = "#7F7F7F" });
            GridLayout.Triggers.Add(dt);
            // The absolute layout is faded only off Android.
            if (Device.OS != TargetPlatform.Android)
            {
                AbsoluteLayout.Triggers.Add(new DataTrigger(typeof(AbsoluteLayout)) { Setters = { new Setter { Property = AbsoluteLayout.OpacityProperty, Value = 0.44 }, }, Value = true, Binding = new Binding("IsDisabled") });
            }
        }
    }
}
