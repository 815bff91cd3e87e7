/*
 * Marks an entry's text valid only when it parses as an absolute URI with an http or https scheme.
 * The result is exposed as a read-only bindable IsValid. The text is checked again on each change
 * while attached, and the handler is unhooked on detach.
 */
using LMS.Views.CustomViews;
using System;
using Xamarin.Forms;

namespace LMS.Views.Behaviors
{
	class UrlValidatorBehavior : BindableBehavior<ExtendedEntry>
	{
		private const string UriSchemeHttp = "http";
		private const string UriSchemeHttps = "https";

		public bool IsValid
		{
			get { return (bool)GetValue(IsValidProperty); }
			private set { SetValue(IsValidPropertyKey, value); }
		}

		private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly("IsValid",
			typeof(bool),
			typeof(ExtendedEntry),
			false);

		public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

		protected override void OnAttachedTo(ExtendedEntry bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += HandleTextChanged;
		}

		void HandleTextChanged(object sender, TextChangedEventArgs e)
		{
			// Null text counts as invalid.
			if (e.NewTextValue == null) {
				IsValid = false;
				return;
			}

			Uri uriResult;
			bool result = Uri.TryCreate(e.NewTextValue, UriKind.Absolute, out uriResult)
						  && (uriResult.Scheme == UriSchemeHttp || uriResult.Scheme == UriSchemeHttps);
			IsValid = result;
		}

		protected override void OnDetachingFrom(ExtendedEntry bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.TextChanged -= HandleTextChanged;
		}

	}
}
