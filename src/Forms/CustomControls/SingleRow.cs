using System.Drawing;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls
{
    /// <summary>
    /// One row of an item editor: a label on the left and its control beside it. Rows dock to the
    /// top of the editor panel.
    /// </summary>
    public class SingleRow : UserControl
    {
        protected readonly Label label = new Label { Dock = DockStyle.Left, Width = 170, TextAlign = ContentAlignment.MiddleLeft };

        protected SingleRow(string labelText, Control editor)
        {
            Dock = DockStyle.Top;
            Size = new Size(400, 27);
            label.Text = labelText;
            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
            Controls.Add(label);
        }

        public string LabelText
        {
            get => label.Text;
            set => label.Text = value;
        }
    }
}
