/*
 * Shows a popover side menu built from a bound list of menu item view models, and forwards taps on
 * those items to a bound command. The constructor binds both bindable properties to same-named
 * members of the BindingContext. Each time the item list changes, OnPropertyChanged calls
 * DrawItems, which fills MainLayout with one MenuItemView per item. Each view's selection event
 * goes to MenuItemViewOnSelected, which passes the tapped item to the command.
 */
using System.Collections.Generic;
using LMS.ViewModels.MenuViewModels;
using LMS.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LMS.Views
{
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// The generic Create takes the property name from the lambda, so change notifications
        /// carry "MasterPageItems", which OnPropertyChanged matches with nameof.
        /// </summary>
        public static readonly BindableProperty MasterPageItemsProperty =
            BindableProperty.Create<MainPage, List<MenuItemViewModel>>(
                p => p.MasterPageItems, null, BindingMode.OneWay);

        public static readonly BindableProperty SelectItemCommandProperty =
            BindableProperty.Create<MainPage, System.Windows.Input.ICommand>(
                p => p.SelectItemCommand, null, BindingMode.OneWay);

        public MainPage()
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.Popover;
            NavigationPage.SetHasBackButton(this, false);
            // The bindings pull from the BindingContext, so the menu only fills once the context
            // provides these members.
            SetBinding(MasterPageItemsProperty, new Binding("MasterPageItems"));
            SetBinding(SelectItemCommandProperty, new Binding("SelectItemCommand"));
        }

        public List<MenuItemViewModel> MasterPageItems
        {
            get { return (List<MenuItemViewModel>)GetValue(MasterPageItemsProperty); }
            set { SetValue(MasterPageItemsProperty, value); }
        }

        public System.Windows.Input.ICommand SelectItemCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(SelectItemCommandProperty); }
            set { SetValue(SelectItemCommandProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(MasterPageItems))
                DrawItems();
        }

        private void DrawItems()
        {
            // Clearing first stops a reassigned list from stacking a second menu under the first.
            // A null list leaves the menu empty.
            MainLayout.Children.Clear();
            if (MasterPageItems == null) return;
            foreach (var itemViewModel in MasterPageItems)
            {
                var view = new MenuItemView(itemViewModel);
                view.OnItemSelected += MenuItemViewOnSelected;
                MainLayout.Children.Add(view);
            }
        }

        private void MenuItemViewOnSelected(object sender, BaseMenuItemViewModel baseMenuItemViewModel)
        {
            // If the command is unset or its CanExecute returns false, the tap is silently
            // ignored.
            if (SelectItemCommand != null && SelectItemCommand.CanExecute(baseMenuItemViewModel))
            {
                SelectItemCommand?.Execute(baseMenuItemViewModel);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
