using System.Drawing;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls
{
    /// <summary>A read-only figure beside its label.</summary>
    public class SingleRowTable : SingleRow
    {
        public SingleRowTable(string label, string value) : base(label, new Label { TextAlign = ContentAlignment.MiddleLeft })
        {
            Value = value;
        }

        public string Value
        {
            get => Controls[0].Text;
            set => Controls[0].Text = value;
        }
    }

    /// <summary>A note across the whole row, with an optional icon.</summary>
    public class SingleRowLabelBox : SingleRow
    {
        public SingleRowLabelBox(string text, Image icon) : base("", new Label { Text = text, Image = icon, ImageAlign = ContentAlignment.MiddleLeft })
        {
            Height = 54;
            label.Width = 0;
        }
    }
}
