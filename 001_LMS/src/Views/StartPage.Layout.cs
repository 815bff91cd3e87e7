/*
 * Builds the login screen in code, binding each field to view-model properties.
 */
using Xamarin.Forms;

using LMS.Helpers;
using LMS.Views.Behaviors;
using LMS.Views.CustomViews;

namespace LMS.Views
{
    public partial class StartPage : ContentPage
    {
        private void InitializeComponent()
        {
            var errorImageStyle = new Style(typeof(Image));
            var successImageStyle = new Style(typeof(Image));
            var boolToStyleImage = new BooleanToObjectConverter<Style>();
            var notConverter = new NotConverter();
            var stringConverter = new StringNotEmptyConverter();
            var entryStyle = new Style(typeof(ExtendedEntry));
            var resources = new ResourceDictionary();

            var relativeLayout = new RelativeLayout();
            var scrollView = new ScrollView();
            var outerStack = new StackLayout();
            var logoImage = new Image();
            var formStack = new StackLayout();

            LoginBackgroundImage = new FFImageLoading.Forms.CachedImage();
            LoginEntry = new ExtendedEntry();
            UrlPicker = new ExtendedPicker();
            UrlEntry = new ExtendedEntry();
            PasswordEntry = new ExtendedEntry();

            this.Resources = resources;

            errorImageStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d });
            errorImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = (ImageSource)"error.png" });
            boolToStyleImage.FalseObject = errorImageStyle;
            successImageStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d });
            successImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = (ImageSource)"success.png" });
            boolToStyleImage.TrueObject = successImageStyle;
            resources.Add("BoolToStyleImage", boolToStyleImage);
            resources.Add("NotConverter", notConverter);
            resources.Add("StringEmptyConverter", stringConverter);

            entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            entryStyle.Setters.Add(new Setter { Property = ExtendedEntry.HasBorderProperty, Value = false });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 100d });
            entryStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.White });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 16d });
            entryStyle.Setters.Add(new Setter { Property = ExtendedEntry.PlaceholderTextColorProperty, Value = Color.FromHex("#A9A9A9") });
            resources.Add("EntryStyle", entryStyle);

            LoginBackgroundImage.Source = ImageSource.FromFile("LoginBackground.jpg");
            LoginBackgroundImage.DownsampleToViewSize = true;
            LoginBackgroundImage.Aspect = Aspect.AspectFill;
            LoginBackgroundImage.SetValue(RelativeLayout.WidthConstraintProperty, Constraint.RelativeToParent(parent => parent.Width));
            LoginBackgroundImage.SetValue(RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent(parent => parent.Height));
            ((System.Collections.Generic.ICollection<View>)relativeLayout.Children).Add(LoginBackgroundImage);

            outerStack.SetValue(RelativeLayout.YConstraintProperty, Constraint.RelativeToParent(parent => parent.Height * 0.08));
            outerStack.SetValue(RelativeLayout.XConstraintProperty, Constraint.RelativeToParent(parent => parent.Width * 0.25));
            outerStack.SetValue(RelativeLayout.WidthConstraintProperty, Constraint.RelativeToParent(parent => parent.Width * 0.5));
            outerStack.SetValue(RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent(parent => parent.Height * 0.85));

            logoImage.Source = ImageSource.FromFile("logo.png");
            logoImage.VerticalOptions = LayoutOptions.Start;
            logoImage.HorizontalOptions = LayoutOptions.Fill;
            outerStack.Children.Add(logoImage);

            formStack.VerticalOptions = LayoutOptions.EndAndExpand;

            var loginStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            LoginEntry.SetBinding(Entry.TextProperty, new Binding("Name"));
            LoginEntry.Placeholder = new TranslateExtension { Text = "LoginPlaceholder" }.ProvideValue(null);
            LoginEntry.Style = entryStyle;
            var loginValidator = new LoginValidatorBehavior();
            loginValidator.SetBinding(LoginValidatorBehavior.IsValidProperty, new Binding("IsLoginValid", BindingMode.TwoWay));
            LoginEntry.Behaviors.Add(loginValidator);
            loginStack.Children.Add(LoginEntry);
            var loginValidityImage = new Image();
            loginValidityImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Name", converter: stringConverter));
            loginValidityImage.SetBinding(VisualElement.StyleProperty, new Binding("IsLoginValid", converter: boolToStyleImage));
            loginValidityImage.VerticalOptions = LayoutOptions.Center;
            loginStack.Children.Add(loginValidityImage);
            formStack.Children.Add(loginStack);

            var loginLine = new ContentView { HorizontalOptions = LayoutOptions.Fill };
            var loginBoxView = new BoxView { HorizontalOptions = LayoutOptions.Fill, HeightRequest = 1d, BackgroundColor = Color.White };
            var loginLinePlatform = new OnPlatform<View> { iOS = loginBoxView };
            loginLine.Content = loginLinePlatform;
            formStack.Children.Add(loginLine);

            var pickerStack = new StackLayout { Padding = new Thickness(0, 8, 0, 8) };
            pickerStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNeedSelectUrl"));
            UrlPicker.SetValue(ExtendedPicker.FontSizeProperty, LargeFontSize);
            UrlPicker.SetBinding(ExtendedPicker.ItemsSourceProperty, new Binding("UrlList", BindingMode.TwoWay));
            UrlPicker.Title = new TranslateExtension { Text = "SelectUrlPlaceholder" }.ProvideValue(null);
            UrlPicker.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedIndex", BindingMode.TwoWay));
            UrlPicker.BackgroundColor = Color.Transparent;
            UrlPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            pickerStack.Children.Add(UrlPicker);
            formStack.Children.Add(pickerStack);

            var pickerLine = new ContentView { HorizontalOptions = LayoutOptions.Fill };
            pickerLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNeedSelectUrl"));
            var pickerBoxView = new BoxView { HorizontalOptions = LayoutOptions.Fill, HeightRequest = 1d, BackgroundColor = Color.White };
            var pickerLinePlatform = new OnPlatform<View> { iOS = pickerBoxView };
            pickerLine.Content = pickerLinePlatform;
            formStack.Children.Add(pickerLine);

            var urlStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            urlStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNeedUrl"));
            UrlEntry.SetBinding(Entry.TextProperty, new Binding("BaseUrl"));
            UrlEntry.Placeholder = new TranslateExtension { Text = "BaseUrlPlaceholder" }.ProvideValue(null);
            UrlEntry.Style = entryStyle;
            var urlValidator = new UrlValidatorBehavior();
            urlValidator.SetBinding(UrlValidatorBehavior.IsValidProperty, new Binding("IsUrlValid", BindingMode.TwoWay));
            UrlEntry.Behaviors.Add(urlValidator);
            urlStack.Children.Add(UrlEntry);
            var urlValidityImage = new Image();
            urlValidityImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("BaseUrl", converter: stringConverter));
            urlValidityImage.SetBinding(VisualElement.StyleProperty, new Binding("IsUrlValid", converter: boolToStyleImage));
            urlValidityImage.VerticalOptions = LayoutOptions.Center;
            urlStack.Children.Add(urlValidityImage);
            formStack.Children.Add(urlStack);

            var urlLine = new ContentView { HorizontalOptions = LayoutOptions.Fill };
            urlLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNeedUrl"));
            var urlBoxView = new BoxView { HorizontalOptions = LayoutOptions.Fill, HeightRequest = 1d, BackgroundColor = Color.White };
            var urlLinePlatform = new OnPlatform<View> { iOS = urlBoxView };
            urlLine.Content = urlLinePlatform;
            formStack.Children.Add(urlLine);

            PasswordEntry.SetBinding(Entry.TextProperty, new Binding("Password"));
            PasswordEntry.Placeholder = new TranslateExtension { Text = "PasswordPlaceholder" }.ProvideValue(null);
            PasswordEntry.IsPassword = true;
            PasswordEntry.Style = entryStyle;
            PasswordEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPasswordVisible"));
            formStack.Children.Add(PasswordEntry);

            var passwordLine = new ContentView { HorizontalOptions = LayoutOptions.Fill };
            passwordLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPasswordVisible"));
            var passwordBoxView = new BoxView { HorizontalOptions = LayoutOptions.Fill, HeightRequest = 1d, BackgroundColor = Color.White };
            var passwordLinePlatform = new OnPlatform<View> { iOS = passwordBoxView };
            passwordLine.Content = passwordLinePlatform;
            formStack.Children.Add(passwordLine);

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 40, 0, 0)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var buttonStack = new StackLayout();
            Grid.SetColumn(buttonStack, 1);
            buttonStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: notConverter));
            var buttonLogin = new Button();
            buttonLogin.SetBinding(Button.CommandProperty, new Binding("LoginCommand"));
            buttonLogin.HorizontalOptions = LayoutOptions.Fill;
            buttonLogin.Text = new TranslateExtension { Text = "LoginButton" }.ProvideValue(null);
            buttonLogin.BackgroundColor = new Color(0.188235297799110413, 0.556862771511077881, 0.796078443527221679, 1d);
            buttonLogin.TextColor = Color.White;
            buttonStack.Children.Add(buttonLogin);
            grid.Children.Add(buttonStack);
            formStack.Children.Add(grid);

            var loader = new ActivityIndicator();
            loader.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
            loader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
            loader.HorizontalOptions = LayoutOptions.Center;
            loader.Color = Color.White;
            formStack.Children.Add(loader);

            outerStack.Children.Add(formStack);
            ((System.Collections.Generic.ICollection<View>)relativeLayout.Children).Add(outerStack);
            scrollView.Content = relativeLayout;
            this.Content = scrollView;
        }
    }
}
