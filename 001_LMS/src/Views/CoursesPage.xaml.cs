/*
 * Code-behind for the courses list page: the constructor adds a refresh toolbar item bound to
 * RefreshCoursesCommand and clears selection after taps, and a CoursesViewModel binding context
 * gets its OnScrollToTop event routed to scrolling the list to its first item.
 */
using System;
using System.Linq;

using LMS.Resources;
using LMS.ViewModels;

using Xamarin.Forms;

namespace LMS.Views
{
  public partial class CoursesPage : ContentPage
  {
    public CoursesPage()
    {
      InitializeComponent();

      ToolbarItem refreshToolbarItem;

      // Non-iOS platforms get an icon and localized text, while iOS gets an item carrying only a
      // Name.
      if (Device.OS != TargetPlatform.iOS)
      {
        refreshToolbarItem = new ToolbarItem
        {
          Icon = "arrowrefresh.png",
          Order = ToolbarItemOrder.Primary,
          Text = AppResources.RefreshButton
        };
      }
      else
      {
        refreshToolbarItem = new ToolbarItem
        {
          Name = "refresh",
        };
      }

      // The path resolves against the page's BindingContext, so the command stays empty until a
      // matching view model is assigned.
      refreshToolbarItem.SetBinding(MenuItem.CommandProperty, "RefreshCoursesCommand");
      ToolbarItems.Add(refreshToolbarItem);

      CoursesListView.ItemTapped += (sender, e) =>
        {
          // Taps with no item are ignored; otherwise the selection is cleared so the row does not
          // stay selected.
          if (e.Item == null)
          {
            return;
          }

          ((ListView)sender).SelectedItem = null;
        };
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      CoursesViewModel model = BindingContext as CoursesViewModel;

      if (model == null)
      {
        return;
      }

      model.OnScrollToTop += ScrollToTop;
    }

    void ScrollToTop(object sender, EventArgs eventArgs)
    {
      object first = CoursesListView.ItemsSource.Cast<object>().FirstOrDefault();
      // On iOS the scroll is skipped while the list is refreshing, and other platforms scroll
      // whenever a first item exists.
      bool canBeScrolled = Device.OS != TargetPlatform.iOS || !CoursesListView.IsRefreshing;

      if (first != null && canBeScrolled)
      {
        CoursesListView.ScrollTo(first, ScrollToPosition.Start, false);
      }
    }

    void CourseViewCellOnReloadRequested(object sender, EventArgs e)
    {
      CoursesListView.ReloadItem();
    }
  }
}
