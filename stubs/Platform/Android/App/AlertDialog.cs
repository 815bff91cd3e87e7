/*
 * Part of the plain Android stand-in (see README): dialog windows. Showing lists the dialogs that
 * are open on the screen, newest last, for the launcher to show and touch. An alert dialog holds
 * the view it was built with and its buttons; a button runs its handler and closes the dialog.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        private static readonly List<Dialog> Open = new List<Dialog>();

        public static IReadOnlyList<Dialog> Showing
        {
            get
            {
                lock (Open)
                {
                    return Open.ToArray();
                }
            }
        }

        public bool IsShowing
        {
            get
            {
                lock (Open)
                {
                    return Open.Contains(this);
                }
            }
        }

        internal static void Reset()
        {
            lock (Open)
            {
                Open.Clear();
            }
        }

        public void Show()
        {
            lock (Open)
            {
                Open.Remove(this);
                Open.Add(this);
            }
        }

        public void Dismiss()
        {
            lock (Open)
            {
                Open.Remove(this);
            }
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        private AlertDialog()
        {
        }

        public string Title { get; private set; }

        public Android.Views.View ContentView { get; private set; }

        /// <summary>
        /// The buttons exist as soon as the builder sets them, so this returns them even before
        /// Show. Android's AlertDialog creates its buttons when it is first shown and returns null
        /// until then.
        /// </summary>
        public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var button) ? button : null;

        public class Builder
        {
            private readonly Context _context;
            private readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                _dialog.ContentView = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

            /// <summary>
            /// Every Create call returns the same dialog, and builder calls made after it still
            /// change that dialog. Android's Builder makes a new dialog on each create().
            /// </summary>
            public AlertDialog Create() => _dialog;

            private Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                var dialog = _dialog;
                var button = new Button(_context) { Text = text };
                button.Click += (s, e) =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs((int)which));
                    dialog.Dismiss();
                };
                _dialog._buttons[(int)which] = button;
                return this;
            }
        }
    }
}
