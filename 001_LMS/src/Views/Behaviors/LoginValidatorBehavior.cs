/*
 * Marks an entry's text valid when it matches either the login pattern or the e-mail pattern from
 * AppConstants, ignoring case. The result sits in a read-only bindable IsValid that only this
 * behavior can set, so views can bind to it but not write it. The text is checked again on each
 * change while the behavior is attached.
 */
using LMS.Constants;
using LMS.Views.CustomViews;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace LMS.Views.Behaviors {
	class LoginValidatorBehavior : BindableBehavior<ExtendedEntry>
	{
		public bool IsValid
		{
			get { return (bool)GetValue (IsValidProperty); }
			private set { SetValue (IsValidPropertyKey, value); }
		}

		/// <summary>
		/// The private key lets the private setter write the value; only IsValidProperty is
		/// exposed.
		/// </summary>
		private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly ("IsValid",
			typeof(bool),
			typeof(ExtendedEntry),
			false);

		public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

		protected override void OnAttachedTo (ExtendedEntry bindable)
		{
			base.OnAttachedTo (bindable);
			bindable.TextChanged += HandleTextChanged;
		}

		void HandleTextChanged (object sender, TextChangedEventArgs e)
		{
			// Null text counts as invalid without running either pattern.
			if (e.NewTextValue == null) {
				IsValid = false;
				return;
			}

			// Each match has a 250 ms timeout; when it expires, Regex.IsMatch throws
			// RegexMatchTimeoutException instead of returning false.
			bool isLoginMatch = Regex.IsMatch (e.NewTextValue, AppConstants.LoginRegex, RegexOptions.IgnoreCase,
				new TimeSpan (0, 0, 0, 0, 250));
			bool isEmailMatch = Regex.IsMatch (e.NewTextValue, AppConstants.EmailRegex, RegexOptions.IgnoreCase,
				new TimeSpan (0, 0, 0, 0, 250));
			IsValid = isLoginMatch || isEmailMatch;
		}

		protected override void OnDetachingFrom (ExtendedEntry bindable)
		{
			base.OnDetachingFrom (bindable);
			bindable.TextChanged -= HandleTextChanged;
		}
	}
}
