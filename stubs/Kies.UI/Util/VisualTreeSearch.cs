// Stand-in for the host UI library's visual-tree helper (Kies.UI.Util.VisualTreeSearch).
using System;
using System.Windows;
using System.Windows.Media;

namespace Kies.UI.Util
{
    public static class VisualTreeSearch
    {
        public static DependencyObject FindByParentType(DependencyObject child, Type parentType)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !parentType.IsInstanceOfType(parent))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }
    }
}
