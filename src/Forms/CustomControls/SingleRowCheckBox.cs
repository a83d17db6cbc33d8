/*
 * A labelled checkbox row. The CheckBox given to SingleRow is fetched back as Controls[0], and its
 * CheckedChanged is re-raised as OnValueChanged with the row as sender, so setting IsChecked to a
 * different value raises that event too.
 */
using System;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls
{
    public class SingleRowCheckBox : SingleRow
    {
        private readonly CheckBox box;

        public event EventHandler OnValueChanged;

        public SingleRowCheckBox(string label, string text, bool isChecked) : base(label, new CheckBox())
        {
            box = (CheckBox)Controls[0];
            box.Text = text;
            box.Checked = isChecked;
            box.CheckedChanged += (s, e) => OnValueChanged?.Invoke(this, e);
        }

        public bool IsChecked
        {
            get => box.Checked;
            set => box.Checked = value;
        }
    }
}
