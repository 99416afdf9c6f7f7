// Stand-in for the host UI library's list view (Kies.UI.Controls.MultiDragListView): drags all selected items at once.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Kies.UI.Util;

namespace Kies.UI.Controls
{
    public class MultiDragListView : SortableListView
    {
        private Point _dragStart;
        private ListViewItem _pressedItem;
        private bool _keepSelection;

        public MultiDragListView()
        {
            SelectionMode = SelectionMode.Extended;
        }

        /// <summary>A context menu is open over the list: no drag starts.</summary>
        public bool IsShowingContextMenu { get; set; }

        /// <summary>A menu other than the list's own is open: the list's own menu stays shut.</summary>
        public bool IsShowingOtherContextMenu { get; set; }

        public void ScrollToViewByIndex(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                ScrollIntoView(Items[index]);
            }
        }

        /// <summary>
        /// A press on an item (not on a button or text box in it) may start a drag of every selected
        /// item. A press on an item already in a multiple selection keeps that selection; a release
        /// without a drag then selects that item alone.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            DependencyObject source = e.OriginalSource as Visual;
            _dragStart = e.GetPosition(this);
            _pressedItem = (source == null || IsIn(source, typeof(ButtonBase)) || IsIn(source, typeof(TextBoxBase)))
                ? null : ContainerFromElement(source) as ListViewItem;
            _keepSelection = _pressedItem != null && _pressedItem.IsSelected && SelectedItems.Count > 1 && Keyboard.Modifiers == ModifierKeys.None;
            if (_keepSelection)
            {
                e.Handled = true;
                Focus();
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (_keepSelection && _pressedItem != null)
            {
                SelectedItem = ItemContainerGenerator.ItemFromContainer(_pressedItem);
            }
            _pressedItem = null;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_pressedItem == null || e.LeftButton != MouseButtonState.Pressed || IsShowingContextMenu || SelectedItems.Count == 0)
            {
                return;
            }
            Vector moved = e.GetPosition(this) - _dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _pressedItem = null;
            DragDrop.DoDragDrop(this, new DataObject(typeof(IList), new ArrayList(SelectedItems)), DragDropEffects.Copy | DragDropEffects.Move);
        }

        private static bool IsIn(DependencyObject source, Type type)
        {
            return type.IsInstanceOfType(source) || VisualTreeSearch.FindByParentType(source, type) != null;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (IsShowingOtherContextMenu)
            {
                e.Handled = true;
                return;
            }
            base.OnContextMenuOpening(e);
        }
    }
}
