/*
 * Base for items drawn on the group manager diagram. It fetches the visualizer service used to
 * open dialogs, hides connectors, and exposes click and double-click commands. The double-click
 * action and the item image are left to subclasses.
 */
using JetBrains.Annotations;
using DiagramDesigner;
using GalaSoft.MvvmLight.Command;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels
{
    /// <summary>
    /// Represents item.
    /// </summary>
    public abstract class DesignerItemViewModel : DesignerItemViewModelBase
    {
        protected IUIVisualizerService UiService;
        private RelayCommand _clickCommand;
        private RelayCommand _doubleClickCommand;

        protected DesignerItemViewModel(int id, IDiagramViewModel parent, double left, double top)
            : base(id, parent, left, top)
        {
            Init();
        }

        protected DesignerItemViewModel()
        {
            Init();
        }

        [NotNull]
        public abstract string ImageUrl { get; }

        public RelayCommand ClickCommand
        {
            get
            {
                return _clickCommand ?? (_clickCommand = new RelayCommand(ExecuteClickCommand));
            }
        }

        public RelayCommand DoubleClickCommand
        {
            get
            {
                return _doubleClickCommand ?? (_doubleClickCommand = new RelayCommand(ExecuteDoubleClickCommand));
            }
        }

        /// <summary>
        /// ClickCommand runs this empty method, so a click changes nothing.
        /// </summary>
        private void ExecuteClickCommand()
        {
        }

        protected abstract void ExecuteDoubleClickCommand();

        /// <summary>
        /// Called from both constructors, so UiService is set and connectors are hidden whether the
        /// item is built with a position or without one.
        /// </summary>
        private void Init()
        {
            UiService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            ShowConnectors = false;
        }
    }
}
