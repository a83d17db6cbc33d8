using System;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls
{
    /// <summary>
    /// A choice among the options. The text shown at first may be none of them ("Not Set"), and
    /// then nothing is selected.
    /// </summary>
    public class SingleRowComboBox : SingleRow
    {
        private readonly ComboBox box;

        public event EventHandler OnValueChanged;

        public SingleRowComboBox(string label, string shown, string[] options) : base(label, new ComboBox())
        {
            box = (ComboBox)Controls[0];
            box.Items.AddRange(options);
            box.SelectedIndex = Array.IndexOf(options, shown);
            box.Text = shown;
            box.KeyPress += (s, e) => e.Handled = true;
            box.SelectedIndexChanged += (s, e) => OnValueChanged?.Invoke(this, e);
        }

        public int SelectedIndex
        {
            get => box.SelectedIndex;
            set => box.SelectedIndex = value;
        }

        public string SelectedValue => box.SelectedItem as string;
    }
}
