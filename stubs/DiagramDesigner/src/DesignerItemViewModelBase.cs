// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
namespace DiagramDesigner
{
    /// <summary>
    /// An item placed on the diagram at Left/Top, showing its Text.
    /// </summary>
    public abstract class DesignerItemViewModelBase : SelectableDesignerItemViewModelBase
    {
        private double _left;
        private bool _showConnectors;
        private string _text;
        private double _top;

        protected DesignerItemViewModelBase()
        {
        }

        protected DesignerItemViewModelBase(int id, IDiagramViewModel parent, double left, double top)
            : base(id, parent)
        {
            _left = left;
            _top = top;
        }

        public double ItemHeight
        {
            get { return 65; }
        }

        public double ItemWidth
        {
            get { return 65; }
        }

        public double Left
        {
            get { return _left; }
            set
            {
                if (_left != value)
                {
                    _left = value;
                    OnPropertyChanged(nameof(Left));
                }
            }
        }

        /// <summary>
        /// Whether the item shows the handle the user drags from to connect it to another item.
        /// </summary>
        public bool ShowConnectors
        {
            get { return _showConnectors; }
            set
            {
                if (_showConnectors != value)
                {
                    _showConnectors = value;
                    OnPropertyChanged(nameof(ShowConnectors));
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public double Top
        {
            get { return _top; }
            set
            {
                if (_top != value)
                {
                    _top = value;
                    OnPropertyChanged(nameof(Top));
                }
            }
        }
    }
}
