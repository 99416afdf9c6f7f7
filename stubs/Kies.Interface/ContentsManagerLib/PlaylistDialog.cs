// Stand-in for the contents managers' playlist dialog (Kies.Plugin.ContentsManagerLib): a playlist's name and, for a smart playlist, its conditions and limit.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kies.Plugin.ContentsManager.Define;

namespace Kies.Plugin.ContentsManagerLib
{
    internal class PlaylistDialog : Window
    {
        private readonly TextBox _name = new TextBox();
        private readonly StackPanel _conditions = new StackPanel();
        private readonly CheckBox _matchAll = new CheckBox { Content = "Match all conditions" };
        private readonly CheckBox _limit = new CheckBox { Content = "Keep at most", VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBox _limitCount = new TextBox { Width = 50 };
        private readonly SmartPlaylistProperty _property;

        private PlaylistDialog(string title, string name, SmartPlaylistProperty property)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current != null ? Application.Current.MainWindow : null;
            _property = property;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            if (name != null)
            {
                _name.Text = name;
                panel.Children.Add(new Label { Content = "Name" });
                panel.Children.Add(_name);
            }
            if (property != null)
            {
                _matchAll.IsChecked = property.IsCheckAndOrCondition;
                _limit.IsChecked = property.IsCheckLimit;
                _limitCount.Text = property.LimitCount.ToString();
                property.SmartPlaylistConditionList.ForEach(AddCondition);
                panel.Children.Add(_matchAll);
                panel.Children.Add(_conditions);
                panel.Children.Add(Row(NewButton("Add condition", (s, e) => AddCondition(new SmartPlaylistInfo()))));
                panel.Children.Add(Row(_limit, _limitCount, new Label { Content = "songs" }));
            }
            panel.Children.Add(Row(NewButton("OK", Ok_Click), NewButton("Cancel", (s, e) => DialogResult = false)));
            Content = panel;
        }

        // name == null hides the name box; property == null hides the conditions. The property is changed only on OK.
        public static bool Show(string title, ref string name, SmartPlaylistProperty property)
        {
            PlaylistDialog dialog = new PlaylistDialog(title, name, property);
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            name = name != null ? dialog._name.Text.Trim() : null;
            return true;
        }

        private void AddCondition(SmartPlaylistInfo info)
        {
            ComboBox condition = new ComboBox { ItemsSource = Enum.GetValues(typeof(SmartPlayCondition)), SelectedItem = info.Condition };
            ComboBox compare = new ComboBox { MinWidth = 90, ItemsSource = SmartPlaylistInfo.GetCompares(info.Condition), SelectedItem = info.Compare };
            CheckBox isNot = new CheckBox { Content = "not", IsChecked = info.IsNot, VerticalAlignment = VerticalAlignment.Center };
            TextBox value1 = new TextBox { Width = 120, Text = info.Value1 };
            TextBox value2 = new TextBox { Width = 120, Text = info.Value2 };
            compare.SelectedIndex = Math.Max(compare.SelectedIndex, 0);
            condition.SelectionChanged += (s, e) =>
            {
                compare.ItemsSource = SmartPlaylistInfo.GetCompares((SmartPlayCondition)condition.SelectedItem);
                compare.SelectedIndex = 0;
            };
            StackPanel row = Row(condition, isNot, compare, value1, value2);
            row.Children.Add(NewButton("Remove", (s, e) => _conditions.Children.Remove(row)));
            row.Tag = new Func<SmartPlaylistInfo>(() => new SmartPlaylistInfo((SmartPlayCondition)condition.SelectedItem, (ConditionCompare)compare.SelectedItem, isNot.IsChecked == true, value1.Text, value2.Text));
            _conditions.Children.Add(row);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            int limitCount;
            if (_name.Text.Trim().Length == 0 && _name.Parent != null)
            {
                MessageBox.Show(this, "Enter a name.", Title);
                return;
            }
            if (_property != null)
            {
                SmartPlaylistProperty edited = new SmartPlaylistProperty
                {
                    SmartPlaylistConditionList = _conditions.Children.Cast<FrameworkElement>().Select(r => ((Func<SmartPlaylistInfo>)r.Tag)()).ToList()
                };
                try
                {
                    edited.GetSmartPlaylistFilter();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "A condition value does not fit its field: " + ex.Message, Title);
                    return;
                }
                if (!int.TryParse(_limitCount.Text, out limitCount) || limitCount <= 0)
                {
                    MessageBox.Show(this, "Enter the number of songs to keep.", Title);
                    return;
                }
                _property.SmartPlaylistConditionList = edited.SmartPlaylistConditionList;
                _property.IsCheckAndOrCondition = _matchAll.IsChecked == true;
                _property.IsCheckLimit = _limit.IsChecked == true;
                _property.LimitCount = limitCount;
            }
            DialogResult = true;
        }

        private static StackPanel Row(params UIElement[] children)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
            foreach (UIElement child in children)
            {
                row.Children.Add(child);
            }
            return row;
        }

        private static Button NewButton(string text, RoutedEventHandler click)
        {
            Button button = new Button { Content = text, MinWidth = 70, Margin = new Thickness(2, 0, 2, 0) };
            button.Click += click;
            return button;
        }
    }
}
