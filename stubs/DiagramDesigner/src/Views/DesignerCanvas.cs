// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DiagramDesigner.Helpers;

namespace DiagramDesigner
{
    /// <summary>
    /// Shows a <see cref="DiagramViewModel"/>: each item at its Left/Top (drawn by the host's
    /// DataTemplate for its type, or as its Text), each connector as a line. The user drops
    /// <see cref="ToolBoxItem"/>s on it, clicks to select (Ctrl adds to the selection), drags items
    /// to move them, and drags from an item's handle (shown under the mouse) to another item to
    /// connect the two.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register(nameof(Diagram), typeof(DiagramViewModel), typeof(DesignerCanvas),
                new PropertyMetadata(null, (d, e) => ((DesignerCanvas)d).OnDiagramChanged((DiagramViewModel)e.OldValue)));

        private readonly IPathFinder _defaultPathFinder = new OrthogonalPathFinder();
        private readonly Dictionary<SelectableDesignerItemViewModelBase, FrameworkElement> _elements =
            new Dictionary<SelectableDesignerItemViewModelBase, FrameworkElement>();
        private DesignerItemViewModelBase _connectSource;
        private Line _connectPreview;
        private DesignerItemViewModelBase _dragItem;
        private Point _dragOffset;

        public DesignerCanvas()
        {
            AllowDrop = true;
            Background = Brushes.White;
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(DesignerItemViewModelBase.Text)));
            text.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            text.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            Resources.Add(new DataTemplateKey(typeof(DesignerItemViewModelBase)), new DataTemplate { VisualTree = text });
        }

        public DiagramViewModel Diagram
        {
            get { return (DiagramViewModel)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(ToolBoxItem.DataFormat) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            var type = e.Data.GetData(ToolBoxItem.DataFormat) as Type;
            if (Diagram == null || type == null)
            {
                return;
            }
            var item = (DesignerItemViewModelBase)Activator.CreateInstance(type);
            var position = e.GetPosition(this);
            item.Left = Math.Max(0, position.X - item.ItemWidth / 2);
            item.Top = Math.Max(0, position.Y - item.ItemHeight / 2);
            Diagram.ClearSelectedItemsCommand.Execute(null);
            item.IsSelected = true;
            Diagram.Items.Add(item);
            e.Handled = true;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            var items = _elements.Keys.OfType<DesignerItemViewModelBase>().ToList();
            var width = items.Select(i => i.Left + i.ItemWidth).DefaultIfEmpty(0).Max() + 20;
            var height = items.Select(i => i.Top + i.ItemHeight).DefaultIfEmpty(0).Max() + 20;
            return new Size(Math.Max(width, Diagram?.Width ?? 0), height);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A press on the empty canvas clears the selection.
            Diagram?.ClearSelectedItemsCommand.Execute(null);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var position = e.GetPosition(this);
            if (_dragItem != null)
            {
                _dragItem.Left = Math.Max(0, position.X - _dragOffset.X);
                _dragItem.Top = Math.Max(0, position.Y - _dragOffset.Y);
            }
            else if (_connectPreview != null)
            {
                _connectPreview.X2 = position.X;
                _connectPreview.Y2 = position.Y;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_connectSource != null)
            {
                Connect(_connectSource, FindItemAt(e.GetPosition(this)));
                Children.Remove(_connectPreview);
                _connectPreview = null;
                _connectSource = null;
            }
            _dragItem = null;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// The upper item gets the connector's source at its bottom, the lower one the sink at its
        /// top. Nothing is added for the item itself or for two items already connected.
        /// </summary>
        private void Connect(DesignerItemViewModelBase first, DesignerItemViewModelBase second)
        {
            if (second == null || second == first || Diagram.Items.OfType<ConnectorViewModel>().Any(c =>
                    (c.SourceConnectorInfo.DataItem == first || c.SourceConnectorInfo.DataItem == second) &&
                    (((FullyCreatedConnectorInfo)c.SinkConnectorInfo).DataItem == first || ((FullyCreatedConnectorInfo)c.SinkConnectorInfo).DataItem == second)))
            {
                return;
            }
            var upper = first.Top <= second.Top ? first : second;
            var lower = upper == first ? second : first;
            Diagram.Items.Add(new ConnectorViewModel(new FullyCreatedConnectorInfo(upper, ConnectorOrientation.Bottom),
                new FullyCreatedConnectorInfo(lower, ConnectorOrientation.Top)));
        }

        private FrameworkElement CreateConnectorElement(ConnectorViewModel connector)
        {
            var line = new Polyline { StrokeThickness = 2 };
            line.MouseLeftButtonDown += (s, e) =>
            {
                Select(connector);
                e.Handled = true;
            };
            return line;
        }

        private FrameworkElement CreateItemElement(DesignerItemViewModelBase item)
        {
            var border = new Border
            {
                Child = new ContentPresenter { Content = item },
                BorderThickness = new Thickness(2),
                Background = Brushes.White
            };
            var handle = new Ellipse
            {
                Width = 10,
                Height = 10,
                Fill = Brushes.SteelBlue,
                Cursor = Cursors.Cross,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 0, -5)
            };
            var element = new Grid { Width = item.ItemWidth, Height = item.ItemHeight, DataContext = item };
            element.Children.Add(border);
            element.Children.Add(handle);
            element.SetBinding(LeftProperty, new Binding(nameof(DesignerItemViewModelBase.Left)));
            element.SetBinding(TopProperty, new Binding(nameof(DesignerItemViewModelBase.Top)));
            element.MouseEnter += (s, e) => item.ShowConnectors = true;
            element.MouseLeave += (s, e) => item.ShowConnectors = false;
            element.MouseLeftButtonDown += (s, e) =>
            {
                // A double click is left to the item's own template; it keeps the selection.
                if (e.ClickCount > 1)
                {
                    e.Handled = true;
                    return;
                }
                Select(item);
                _dragItem = item;
                var position = e.GetPosition(this);
                _dragOffset = new Point(position.X - item.Left, position.Y - item.Top);
                CaptureMouse();
                e.Handled = true;
            };
            handle.MouseLeftButtonDown += (s, e) =>
            {
                _connectSource = item;
                var position = e.GetPosition(this);
                _connectPreview = new Line { X1 = position.X, Y1 = position.Y, X2 = position.X, Y2 = position.Y, Stroke = Brushes.Gray, StrokeDashArray = new DoubleCollection { 2, 2 } };
                Children.Add(_connectPreview);
                CaptureMouse();
                e.Handled = true;
            };
            return element;
        }

        private DesignerItemViewModelBase FindItemAt(Point point)
        {
            return _elements.Keys.OfType<DesignerItemViewModelBase>().LastOrDefault(i =>
                point.X >= i.Left && point.X <= i.Left + i.ItemWidth && point.Y >= i.Top && point.Y <= i.Top + i.ItemHeight);
        }

        private void OnDiagramChanged(DiagramViewModel oldDiagram)
        {
            if (oldDiagram != null)
            {
                oldDiagram.Items.CollectionChanged -= OnItemsChanged;
                oldDiagram.PropertyChanged -= OnDiagramPropertyChanged;
            }
            if (Diagram != null)
            {
                Diagram.Items.CollectionChanged += OnItemsChanged;
                Diagram.PropertyChanged += OnDiagramPropertyChanged;
            }
            Rebuild();
        }

        private void OnDiagramPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(InvalidateMeasure));
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => OnItemPropertyChanged(sender, e)));
                return;
            }
            var item = (SelectableDesignerItemViewModelBase)sender;
            FrameworkElement element;
            if (_elements.TryGetValue(item, out element))
            {
                UpdateElement(item, element);
            }
            if (e.PropertyName == nameof(DesignerItemViewModelBase.Left) || e.PropertyName == nameof(DesignerItemViewModelBase.Top))
            {
                foreach (var connector in _elements.Keys.OfType<ConnectorViewModel>())
                {
                    UpdateElement(connector, _elements[connector]);
                }
                InvalidateMeasure();
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Rebuild));
        }

        /// <summary>
        /// Redraws everything from the diagram's items; connectors go below the items.
        /// </summary>
        private void Rebuild()
        {
            foreach (var item in _elements.Keys)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
            _elements.Clear();
            Children.Clear();
            _connectPreview = null;
            _connectSource = null;
            _dragItem = null;
            if (Diagram != null)
            {
                foreach (var item in Diagram.Items.OrderBy(i => i is ConnectorViewModel ? 0 : 1).ToList())
                {
                    var connector = item as ConnectorViewModel;
                    var element = connector != null ? CreateConnectorElement(connector) : CreateItemElement((DesignerItemViewModelBase)item);
                    _elements.Add(item, element);
                    item.PropertyChanged += OnItemPropertyChanged;
                    UpdateElement(item, element);
                    Children.Add(element);
                }
            }
            InvalidateMeasure();
        }

        private void Select(SelectableDesignerItemViewModelBase item)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                Diagram.ClearSelectedItemsCommand.Execute(null);
            }
            item.IsSelected = true;
        }

        private void UpdateElement(SelectableDesignerItemViewModelBase item, FrameworkElement element)
        {
            var brush = item.IsSelected ? Brushes.OrangeRed : Brushes.Gray;
            var connector = item as ConnectorViewModel;
            if (connector != null)
            {
                var line = (Polyline)element;
                line.Stroke = brush;
                line.Points = new PointCollection((ConnectorViewModel.PathFinder ?? _defaultPathFinder)
                    .GetConnectionLine(connector.SourceConnectorInfo, connector.SinkConnectorInfo));
                return;
            }
            var grid = (Grid)element;
            ((Border)grid.Children[0]).BorderBrush = brush;
            grid.Children[1].Visibility = ((DesignerItemViewModelBase)item).ShowConnectors ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
