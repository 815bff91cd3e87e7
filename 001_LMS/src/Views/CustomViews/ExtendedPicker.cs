/*
 * A picker that binds to any list of objects and fills its text items from each object's ToString
 * or from a named property read by reflection. It keeps a bindable selected object in step with
 * the selected index. Changing the source, display property or font size rebuilds the text items
 * and reselects the current object. Setting the selected object searches the list for it by
 * reference. When the user picks an index, the matching object is written back to SelectedItem,
 * which the two-way default binding passes on.
 */
using System;
using System.Collections;
using System.Reflection;
using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public class ExtendedPicker : Picker
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public ExtendedPicker()
        {
            // This subscription is the only path from a user's choice back to SelectedItem.
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        #region Properties

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(propertyName: nameof(SelectedItem),
            returnType: typeof(object),
            declaringType: typeof(ExtendedPicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: OnSelectedItemChanged);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: nameof(ItemsSource),
            returnType: typeof(IEnumerable),
            declaringType: typeof(ExtendedPicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty DisplayPropertyProperty = BindableProperty.Create(propertyName: nameof(DisplayProperty),
            returnType: typeof(string),
            declaringType: typeof(ExtendedPicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: OnDisplayPropertyChanged);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(propertyName: nameof(FontSize),
            returnType: typeof(int),
            declaringType: typeof(ExtendedPicker),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: OnFontSizeChanged);


        /// <summary>
        /// The getter casts the stored value to IList because selection by index needs positional
        /// access, so a bound source must implement IList.
        /// </summary>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Currently selected item
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }


        /// <summary>
        /// The underlying item string property used when binding to objects 
        /// </summary>
        /// <value>The display property.</value>
        public string DisplayProperty
        {
            get { return (string)GetValue(DisplayPropertyProperty); }
            set { SetValue(DisplayPropertyProperty, value); }
        }

        /// <summary>
        /// FontSize of Picker
        /// </summary>
        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        #endregion

        #region Events

        void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // An index outside 0 to Items.Count - 1, such as -1 after clearing, maps to null;
            // otherwise the object at the same position is taken, since Items is built in source
            // order.
            SelectedItem = SelectedIndex < 0 || SelectedIndex > Items.Count - 1 ? null : ItemsSource[SelectedIndex];
        }

        #endregion Events

        #region BindingProperyChangingHandlers

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (ExtendedPicker)bindable;
            picker.SelectedItem = newValue;

            // Without a source or a selection there is nothing to match, so SelectedIndex is left
            // unchanged.
            if (picker.ItemsSource == null || picker.SelectedItem == null) return;

            int i = 0;
            foreach (var item in picker.ItemsSource)
            {
                // Matching uses reference equality, so an equal but distinct object is not found
                // and the index stays as it was; with items A, B, C and B selected, the loop stops
                // at i = 1.
                if (item == picker.SelectedItem)
                {
                    picker.SelectedIndex = i;
                    break;
                }
                i++;
            }
        }

        static void OnDisplayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (ExtendedPicker)bindable;
            picker.DisplayProperty = (string)newValue;
            loadItemsAndSetSelected(bindable);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (ExtendedPicker)bindable;
            picker.ItemsSource = (IList)newValue;
            loadItemsAndSetSelected(bindable);
        }

        static void OnFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (ExtendedPicker)bindable;
            picker.FontSize = (int)newValue;
            loadItemsAndSetSelected(bindable);
        }

        /// <summary>
        /// Rebuilds the displayed strings from scratch and reselects the current object, so Items
        /// and ItemsSource stay aligned position by position.
        /// </summary>
        private static void loadItemsAndSetSelected(BindableObject bindable)
        {
            var picker = (ExtendedPicker)bindable;
            if (picker.ItemsSource == null) return;

            PropertyInfo displayProperty = null;
            int itemIndex = 0;
            // Clearing the items sets the index to -1 and so SelectedItem to null: the object to reselect is kept first.
            var selectedItem = picker.SelectedItem;

            picker.Items?.Clear();

            foreach (var item in picker.ItemsSource)
            {
                string itemText = string.Empty;
                if (picker.DisplayProperty != null)
                {
                    // The property is looked up once, from the first item's runtime type, and
                    // reused for every later item, so all items are expected to share that
                    // property.
                    if (displayProperty == null)
                    {
                        displayProperty = item.GetType().GetRuntimeProperty(picker.DisplayProperty);
                        // A display property name that the first item lacks fails loudly instead
                        // of showing blank entries.
                        if (displayProperty == null) throw new Exception($"{picker.DisplayProperty} is not a property of {item.GetType().FullName}");
                    }

                    // The property value's own ToString supplies the text; a null value shows as empty.
                    itemText = displayProperty.GetValue(item)?.ToString() ?? string.Empty;
                }
                else
                {
                    itemText = item.ToString();
                }

                picker.Items.Add(itemText);
                // Same reference check as in OnSelectedItemChanged; for a selected object at
                // position 2 the index is set when the counter reaches 2.
                if (selectedItem != null && selectedItem == item) picker.SelectedIndex = itemIndex;
                itemIndex++;
            }
        }
        #endregion
    }
}
