/*
 * A collapsible menu entry whose constructor builds one tappable row per child view model, then
 * binds IsExpanded to the menu item's own IsExpanded. Any change to IsExpanded reaches
 * OnPropertyChanged, which animates the child container's height to 35 units per child, or to
 * zero, and rotates the expand image. Tapping a child row raises OnItemSelected with that row's
 * view model.
 */
using System;
using System.Collections.Generic;
using LMS.Helpers;
using LMS.ViewModels.MenuViewModels;
using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public partial class MenuItemView : ContentView
    {
        #region Поля
        public event EventHandler<BaseMenuItemViewModel> OnItemSelected;
        public const int OneLabelHeight = 35;
        #endregion

        #region Конструкторы
        public MenuItemView(MenuItemViewModel menuItem)
        {
            InitializeComponent();
            DrawChilds(menuItem.ChildItems);

            // The binding has no source yet and resolves once BindingContext is assigned below.
            SetBinding(IsExpandedProperty, new Binding("IsExpanded"));

            BindingContext = menuItem;
        }
        #endregion

        #region Свойства биндинга
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create<MenuItemView, bool>(
            p => p.IsExpanded, false, BindingMode.TwoWay);

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsExpanded")
                ChangeExpanded();
        }
        #endregion

        #region Функции
        private void ChangeExpanded()
        {
            void updateLayoutHeight(double input) => ChildLayout.HeightRequest = input;

            var start = ChildLayout.Height;

            // For example, three children expand to 3 × 35 = 105, and collapsing always targets 0.
            var end = IsExpanded
                ? OneLabelHeight * ChildLayout.Children.Count
                : 0;

            var rate = (uint)16;
            var length = (uint)200;
            var easing = Easing.Linear;

            // Starting from the current rendered Height rather than a fixed value lets a toggle
            // mid-animation continue from wherever the layout is.
            ChildLayout.Animate("ChangeExpanded",
                updateLayoutHeight,
                start,
                end,
                rate,
                length,
                easing);

            ExpandImage.RotateTo(IsExpanded ? -180 : 0, length, Easing.Linear);
        }

        private void DrawChilds(List<ChildMenuItemViewModel> childItems)
        {
            ChildLayout.Children.Clear();

            if (childItems.IsNullOrEmpty())
                return;

            foreach (var childItemViewModel in childItems)
            {
                var template = Resources[@"ChildItemLabel"] as ControlTemplate;

                var content = template.CreateContent() as View;
                // On Android the tap recognizer goes on the inner PaddingLayout, elsewhere on
                // MainLayout.
                var layout = Device.OS == TargetPlatform.Android
                    ? content.FindByName<StackLayout>(@"PaddingLayout")
                    : content.FindByName<StackLayout>(@"MainLayout");

                var labelTapped = new TapGestureRecognizer();
                labelTapped.Tapped += MenuItemOnTapped;
                layout.GestureRecognizers.Add(labelTapped);

                // The tapped layout inherits this context, which is how MenuItemOnTapped recovers
                // the child view model.
                content.BindingContext = childItemViewModel;

                ChildLayout.Children.Add(content);
            }
        }
        #endregion

        #region События
        private void MenuItemOnTapped(object sender, EventArgs e)
        {
            // Sender is the layout that carries the recognizer, not the whole row.
            var context = ((View)sender).BindingContext;
            OnItemSelected?.Invoke(this, (BaseMenuItemViewModel)context);
        }
        #endregion
    }
}
