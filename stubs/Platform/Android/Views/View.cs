/*
 * Part of the plain Android stand-in (see README): views and view groups with what the renderers
 * use: the context, layout (Layout runs OnLayout), clicks (PerformClick raises Click and the click
 * listener) and a group's children.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private IOnClickListener _onClickListener;
        private int _left, _top, _right, _bottom;

        public View(Context context)
        {
            Context = context;
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public Context Context { get; }

        public IViewParent Parent { get; internal set; }

        public event EventHandler Click;

        public void SetOnClickListener(IOnClickListener listener)
        {
            _onClickListener = listener;
        }

        /// <summary>
        /// The Click handlers and the listener both run here. In Xamarin.Android the Click event
        /// uses the view's one click listener, which SetOnClickListener replaces.
        /// </summary>
        public bool PerformClick()
        {
            var handled = Click != null || _onClickListener != null;
            Click?.Invoke(this, EventArgs.Empty);
            _onClickListener?.OnClick(this);
            return handled;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != _left || t != _top || r != _right || b != _bottom;
            _left = l;
            _top = t;
            _right = r;
            _bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }
    }

    public interface IViewParent
    {
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => Insert(child, -1);

        public virtual void AddView(View child, LayoutParams @params) => Insert(child, -1);

        public virtual void AddView(View child, int index, LayoutParams @params) => Insert(child, index);

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        /// <summary>
        /// Nothing checks that the child has no parent yet, and the layout parameters are dropped.
        /// Android throws for a child that already has a parent and keeps the parameters on the
        /// child.
        /// </summary>
        private void Insert(View child, int index)
        {
            _children.Insert(index < 0 ? _children.Count : index, child);
            child.Parent = this;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }
}
