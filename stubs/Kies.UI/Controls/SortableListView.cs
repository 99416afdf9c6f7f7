// Stand-in for the host UI library's sortable list view (Kies.UI.Controls): sorts by a SortMember and by column-header clicks.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Kies.UI.Controls
{
    public enum SortKind
    {
        Primary
    }

    public delegate void SortChangedEventHandler(object sender, SortableListView.SortMember e);

    public class SortableListView : ListView
    {
        public struct SortMember
        {
            public string SortName { get; set; }
            public ListSortDirection SortDirection { get; set; }
            public SortKind SortLevel { get; set; }
            public List<string> BaseSortList { get; set; }
        }

        private SortMember _sortMember;

        public event SortChangedEventHandler SortChangedEvent;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }

        /// <summary>
        /// Sorts the list's items by SortName in SortDirection, then ascending by the BaseSortList
        /// names.
        /// </summary>
        public void Sort(SortMember sortMember, ListView listView)
        {
            SortDescriptionCollection sorts = listView.Items.SortDescriptions;
            using (listView.Items.DeferRefresh())
            {
                sorts.Clear();
                sorts.Add(new SortDescription(sortMember.SortName, sortMember.SortDirection));
                if (sortMember.BaseSortList != null)
                {
                    foreach (string name in sortMember.BaseSortList)
                    {
                        if (!sorts.Any(d => d.PropertyName == name))
                        {
                            sorts.Add(new SortDescription(name, ListSortDirection.Ascending));
                        }
                    }
                }
            }
            _sortMember = sortMember;
        }

        /// <summary>
        /// A click on a sortable column's header sorts by that column (a second click on the same
        /// column reverses the direction) and raises SortChangedEvent. The column's SortName, or
        /// else its DisplayMemberBinding path, names the sort property.
        /// </summary>
        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            SortableGridViewColumn column = header == null ? null : header.Column as SortableGridViewColumn;
            if (column == null)
            {
                return;
            }
            string name = column.SortName;
            Binding binding = column.DisplayMemberBinding as Binding;
            if (string.IsNullOrEmpty(name) && binding != null)
            {
                name = binding.Path.Path;
            }
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            SortMember sortMember = _sortMember;
            sortMember.SortDirection = (name == _sortMember.SortName && _sortMember.SortDirection == ListSortDirection.Ascending)
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            sortMember.SortName = name;
            sortMember.SortLevel = SortKind.Primary;
            Sort(sortMember, this);
            if (SortChangedEvent != null)
            {
                SortChangedEvent(this, sortMember);
            }
        }
    }

    public class SortableGridViewColumn : GridViewColumn
    {
        public string HeaderInfo { get; set; }

        public string SortName { get; set; }
    }
}
