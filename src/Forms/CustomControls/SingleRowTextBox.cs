/*
 * Holds a number in value and shows it in the TextBox. Typed text counts only once Commit parses
 * it with the invariant culture and passes it to Take; the Up and Down keys go through Take as
 * well. Take is the one place that rounds, clamps and raises OnValueChanged, and it raises it only
 * when the stored number really changes. Setting Value directly never raises the event.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls
{
    /// <summary>
    /// A number row. An entry is taken when the box loses focus or on Enter, clamped to
    /// [MinValue, MaxValue] and, for whole-number rows, rounded; Up and Down step it.
    /// </summary>
    public class SingleRowTextBox : SingleRow
    {
        private readonly TextBox box;
        private readonly double step;
        private readonly bool wholeNumbers;
        private double value;

        public event EventHandler OnValueChanged;

        /// <summary>
        /// Changing MinValue or MaxValue does not re-clamp the current value; the new range only
        /// applies to the next entry.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public SingleRowTextBox(string label, double value, double min, double max, double step, bool wholeNumbers = false)
            : base(label, new TextBox())
        {
            box = (TextBox)Controls[0];
            MinValue = min;
            MaxValue = max;
            this.step = step;
            this.wholeNumbers = wholeNumbers;
            Value = value;
            box.Leave += (s, e) => Commit();
            box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) Commit();
                else if (e.KeyCode == Keys.Up) Take(this.value + this.step);
                else if (e.KeyCode == Keys.Down) Take(this.value - this.step);
            };
        }

        public double Value
        {
            get => value;
            set
            {
                this.value = value;
                // The text is rounded to 7 decimals and always uses '.', so Commit's invariant
                // parse can read it back; the stored field keeps full precision.
                box.Text = Math.Round(value, 7).ToString(CultureInfo.InvariantCulture);
            }
        }

        public ContextMenu LabelContextMenu
        {
            get => label.ContextMenu;
            set => label.ContextMenu = value;
        }

        private void Commit()
        {
            // Text that does not parse is not an error: the box is rewritten from the last
            // accepted value, and no event is raised.
            if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double entered)) Take(entered);
            else Value = value;
        }

        private void Take(double entered)
        {
            if (wholeNumbers) entered = Math.Round(entered);
            // The clamp comes after the rounding. With min 35 and max 1000 on a whole-number row,
            // 1200.6 becomes 1201 and then 1000.
            entered = Math.Max(MinValue, Math.Min(MaxValue, entered));
            bool changed = entered != value;
            Value = entered;
            if (changed) OnValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
