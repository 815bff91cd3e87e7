/*
 * Parent menu entry with an enabled state, icon, expandable child list and extra title, all
 * raising change notifications through the base SetProperty. Assigning ChildItems links each child
 * back to this item, and toggling IsEnabled swaps the icon for entries flagged IsOnlyOnline.
 */
using System.Collections.Generic;
using LMS.Helpers;

namespace LMS.ViewModels.MenuViewModels
{
    public class MenuItemViewModel : BaseMenuItemViewModel
    {
        private bool _isEnabled;
        private string _iconSource;
        private List<ChildMenuItemViewModel> _childItems;
        private bool _isExpanded;
        private string _additionalTitle;

        public MenuItemViewModel()
        {
            IsParentItem = true;
        }

        public bool CanBeSelected { get; set; }
        public ChildMenuItemViewModel ItemToSelect { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                SetProperty(ref _isEnabled, value);

                // The icon only follows IsEnabled at the moment it is set, so IsOnlyOnline and
                // both images must be assigned first. For example, with IsOnlyOnline true, setting
                // IsEnabled to false makes IconSource the OfflineImage, even if IsEnabled was
                // already false.
                if (IsOnlyOnline)
                {
                    IconSource = value ? OnlineImage : OfflineImage;
                }
            }
        }

        public string OnlineImage { private get; set; }
        public string OfflineImage { private get; set; }

        public string IconSource
        {
            get { return _iconSource; }
            set { SetProperty(ref _iconSource, value); }
        }

        public List<ChildMenuItemViewModel> ChildItems
        {
            get { return _childItems; }
            set
            {
                SetProperty(ref _childItems, value);
                // Back-links are set even when SetProperty saw the same list and skipped
                // notification; nothing is linked when IsNullOrEmpty reports true.
                if (value.IsNullOrEmpty()) return;
                foreach (var item in value)
                {
                    item.ParentItem = this;
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public bool IsOnlyOnline { get; set; }

        public string AdditionalTitle
        {
            get { return _additionalTitle; }
            set { SetProperty(ref _additionalTitle, value); }
        }
    }
}
