/*
 * Child menu entry: marked as not a parent, with a back-link its parent item assigns.
 */
namespace LMS.ViewModels.MenuViewModels
{
    public class ChildMenuItemViewModel : BaseMenuItemViewModel
    {
        public ChildMenuItemViewModel()
        {
            IsParentItem = false;
        }

        public MenuItemViewModel ParentItem { get; set; }
    }
}
