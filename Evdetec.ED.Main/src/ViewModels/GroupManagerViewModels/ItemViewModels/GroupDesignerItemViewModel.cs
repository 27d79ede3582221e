/*
 * A diagram item for a group, shown with the department image. Double-clicking it opens a group
 * detail dialog for renaming.
 */
using JetBrains.Annotations;
using DiagramDesigner;
using GalaSoft.MvvmLight.Command;
using Evdetec.ED.Main.Localization.GroupManager;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels
{
    public class GroupDesignerItemViewModel : DesignerItemViewModel
    {
        public const string StaticImageUrl = @"../../Images/department.png";

        public GroupDesignerItemViewModel(int id, DiagramViewModel parent, double left, double top, string groupName)
            : base(id, parent, left, top)
        {
            Text = groupName;
        }

        [UsedImplicitly]
        public GroupDesignerItemViewModel()
        {
        }

        public override string ImageUrl
        {
            get { return StaticImageUrl; }
        }

        protected override void ExecuteDoubleClickCommand()
        {
            // The dialog gets its own DialogSetting with a 350 by 160 minimum size and starts from
            // the item's current text.
            var itemData = new GroupDesignerItemData(new DialogSetting(GroupManagerStrings.GroupDetailTitle, new System.Windows.Size(350, 160)))
            {
                GroupName = Text
            };

            bool? result = UiService.ShowDialog(itemData, false, System.Windows.ResizeMode.NoResize);
            // Only a true result copies the edited name back; false or null leaves Text as it was.
            if (result == true)
                Text = itemData.GroupName;
        }

    }
}
