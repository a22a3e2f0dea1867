/*
 * Keeps a chosen, ordered subset of items. Callers fill SourceItems and read DestItems; the
 * buttons and double-clicks move the selected item between the lists and reorder the chosen one.
 */
using System;
using System.Windows.Forms;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// Two lists side by side: the available items (source) on the left and the chosen ones
    /// (destination) on the right, in their order. The buttons between them move the selected
    /// item across, or up and down the chosen list.
    /// </summary>
    public class DoubleListBox : UserControl
    {
        private ListBox _source = new ListBox();
        private ListBox _dest = new ListBox();
        private Panel _buttons = new Panel();

        public DoubleListBox()
        {
            _source.Dock = DockStyle.Left;
            _source.IntegralHeight = false;
            _dest.Dock = DockStyle.Right;
            _dest.IntegralHeight = false;
            _buttons.Dock = DockStyle.Fill;
            AddButton(">", 0, delegate { Move(_source, _dest); });
            AddButton("<", 1, delegate { Move(_dest, _source); });
            AddButton("Up", 3, delegate { Shift(-1); });
            AddButton("Down", 4, delegate { Shift(1); });
            _source.DoubleClick += delegate { Move(_source, _dest); };
            _dest.DoubleClick += delegate { Move(_dest, _source); };
            // The filled button panel is added first so it docks last and takes the width left
            // between the two side lists.
            Controls.Add(_buttons);
            Controls.Add(_source);
            Controls.Add(_dest);
        }

        public ListBox.ObjectCollection SourceItems
        {
            get { return _source.Items; }
        }

        public ListBox.ObjectCollection DestItems
        {
            get { return _dest.Items; }
        }

        private void AddButton(string text, int row, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            // Rows are 28 pixels apart; row 2 is never used, which leaves a gap between the move
            // buttons (y 8 and 36) and Up/Down (y 92 and 120).
            b.Bounds = new System.Drawing.Rectangle(4, 8 + row * 28, 52, 24);
            b.Click += click;
            _buttons.Controls.Add(b);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // 60 pixels stay for the button column (4 + 52 + 4); for a width of 460, each list
            // gets 200.
            _source.Width = _dest.Width = (ClientSize.Width - 60) / 2;
            base.OnLayout(e);
        }

        private static void Move(ListBox from, ListBox to)
        {
            object item = from.SelectedItem;
            if (item == null)
                return;
            int index = from.SelectedIndex;
            from.Items.RemoveAt(index);
            // The item goes to the end of the other list and is selected there.
            to.SelectedIndex = to.Items.Add(item);
            // The neighbour takes the selection: removing index 2 of three items selects the new
            // last one, index 1; an emptied list keeps no selection.
            if (from.Items.Count > 0)
                from.SelectedIndex = Math.Min(index, from.Items.Count - 1);
        }

        private void Shift(int step)
        {
            int index = _dest.SelectedIndex;
            // Up on the first chosen item or Down on the last one does nothing.
            if (index < 0 || index + step < 0 || index + step >= _dest.Items.Count)
                return;
            object item = _dest.Items[index];
            _dest.Items.RemoveAt(index);
            _dest.Items.Insert(index + step, item);
            _dest.SelectedIndex = index + step;
        }
    }
}
