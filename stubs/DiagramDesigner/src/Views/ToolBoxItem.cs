// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DiagramDesigner
{
    /// <summary>
    /// A toolbox entry: dragging it onto a <see cref="DesignerCanvas"/> adds a new item of
    /// <see cref="ItemType"/> (made with its parameterless constructor) where it is dropped.
    /// </summary>
    public class ToolBoxItem : ContentControl
    {
        /// <summary>
        /// The drag-and-drop format under which the item type travels.
        /// </summary>
        public const string DataFormat = "DiagramDesigner.ToolBoxItem";

        public static readonly DependencyProperty ItemTypeProperty =
            DependencyProperty.Register(nameof(ItemType), typeof(Type), typeof(ToolBoxItem));

        public Type ItemType
        {
            get { return (Type)GetValue(ItemTypeProperty); }
            set { SetValue(ItemTypeProperty, value); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton == MouseButtonState.Pressed && ItemType != null)
            {
                DragDrop.DoDragDrop(this, new DataObject(DataFormat, ItemType), DragDropEffects.Copy);
                e.Handled = true;
            }
        }
    }
}
