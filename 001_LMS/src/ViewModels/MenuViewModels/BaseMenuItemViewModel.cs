/*
 * Base for menu entries: holds a detail-page action, a parent flag that only subclasses set, and a
 * selection flag that raises change notifications.
 */
using System;

namespace LMS.ViewModels.MenuViewModels
{
    public class BaseMenuItemViewModel : ViewModelBase
    {
        private bool _isSelected;
        public Action DetailPageCommandAction { get; set; }
        public bool IsParentItem { get; protected set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
