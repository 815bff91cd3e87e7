/*
 * Behavior base class that keeps its own BindingContext equal to the attached element's, so
 * bindings on the behavior resolve against the element's view model. It stores the element and
 * follows later context changes until it is detached.
 */
using Xamarin.Forms;

namespace LMS.Views.Behaviors {
	public class BindableBehavior<T> : Behavior<T>
		where T : BindableObject
	{
		public T AssociatedObject { get; private set; }

		protected override void OnAttachedTo (T visualElement)
		{
			base.OnAttachedTo (visualElement);
			AssociatedObject = visualElement;

			// A null context is not copied on attach; the change handler picks up a later
			// assignment.
			if (visualElement.BindingContext != null) {
				BindingContext = visualElement.BindingContext;
			}

			visualElement.BindingContextChanged += OnBindingContextChanged;
		}

		void OnBindingContextChanged (object sender, System.EventArgs e)
		{
			OnBindingContextChanged ();
		}

		protected override void OnDetachingFrom (T view)
		{
			// Unhooks the handler so the element's event no longer refers to this behavior.
			view.BindingContextChanged -= OnBindingContextChanged;
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			BindingContext = AssociatedObject.BindingContext;
		}
	}
}
