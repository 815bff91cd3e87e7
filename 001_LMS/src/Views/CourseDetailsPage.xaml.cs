/*
 * Renders a course's details page from its view model. Two bindable properties mirror the view
 * model's Items and IsLoading, and each change to either rebuilds part of the layout. A change to
 * Items clears ScormsLayout and adds one LearningModuleView per item, bound to that item. A change
 * to IsLoading takes a loader view out of MainLayout or puts one in. When the page appears, it
 * passes the call on to its binding context if that is a ViewModelBase.
 */
using System.Collections.Generic;
using System.Linq;
using LMS.Helpers;
using LMS.ViewModels.DetailsViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LMS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseDetailsPage : ContentPage
	{	
		public static readonly BindableProperty ItemsProperty = BindableProperty.Create<CourseDetailsPage, List<BaseDetailsChildViewModel>>(
			p => p.Items, null, BindingMode.TwoWay);

	    public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create<CourseDetailsPage, bool>(
		    p => p.IsLoading, false, BindingMode.TwoWay);

	    public CourseDetailsPage()
		{
			InitializeComponent();

			// The paths come from CourseDetailsViewModel's member names but resolve against
			// whatever BindingContext is set later; each pushed value then reaches
			// OnPropertyChanged below.
			SetBinding(ItemsProperty, new Binding(nameof(ViewModels.DetailsViewModels.CourseDetailsViewModel.Items)));
		    SetBinding(IsLoadingProperty, new Binding(nameof(ViewModels.DetailsViewModels.CourseDetailsViewModel.IsLoading)));
        }

        public List<BaseDetailsChildViewModel> Items
		{
			get { return (List<BaseDetailsChildViewModel>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

	    public bool IsLoading
	    {
		    get { return (bool)GetValue(IsLoadingProperty); }
		    set { SetValue(IsLoadingProperty, value); }
	    }

	    protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			switch (propertyName)
			{
				// These names match because both properties were created from the p.Items and
				// p.IsLoading expressions.
				case nameof(Items):
					DrawScorms();
					break;
			    case nameof (IsLoading):
			        DrawIndicator();
			        break;
			}
		}

		private void DrawScorms()
		{
			// Clearing first means a replaced or emptied list leaves no stale module views, and a
			// null list leaves the layout empty.
			ScormsLayout.Children.Clear();

			if (Items.IsNullOrEmpty())
				return;

			foreach (var item in Items)
			{
				var moduleView = new CustomViews.LearningModuleView {BindingContext = item};
				ScormsLayout.Children.Add(moduleView);
			}
		}

	    private void DrawIndicator()
	    {
	        // Only the last LoadingIndicator child is removed, so a previous loader goes away
	        // before a new one may be added.
	        var existLoading = MainLayout.Children.LastOrDefault(view => view is CustomViews.LoadingIndicator);

	        if (existLoading != null)
	        {
	            MainLayout.Children.Remove(existLoading);
	        }

	        if (IsLoading)
	        {
	            // The loader is built fresh from the page's LoaderTemplate resource each time
	            // IsLoading becomes true.
	            var loaderTemplate = (ControlTemplate)Resources["LoaderTemplate"];
	            MainLayout.Children.Add((View)loaderTemplate.CreateContent());
	        }
	    }

	    protected override void OnAppearing()
	    {
	        base.OnAppearing();
	        (BindingContext as ViewModels.ViewModelBase)?.OnAppearing();
	    }
	}
}
