// Stand-in for the drag-and-drop library's data (GongSolutions.Wpf.DragDrop): what is dragged or dropped, and the allowed effect.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public class DragInfo
    {
        public object Data { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    public class DropInfo
    {
        public object Data { get; set; }
        public bool IsDragging { get; set; }
        public DragDropEffects Effects { get; set; }
    }
}
