/*
 * Two button rows built on SingleRow that re-raise their buttons' clicks as their own events, with
 * the row as sender. Each constructor hands the first button to the base and then reaches it again
 * as Controls[0], so the code depends on the base keeping that control first in Controls. The
 * Apply/Cancel row appends its Cancel button after that one, docked to the right.
 */
using System;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls
{
    public class SingleRowButton : SingleRow
    {
        public event EventHandler OnPressed;

        public SingleRowButton(string text, bool enabled = true) : base("", new Button { Text = text, Enabled = enabled })
        {
            Controls[0].Click += (s, e) => OnPressed?.Invoke(this, e);
        }
    }

    /// <summary>An Apply and a Cancel button side by side; each bool enables its button.</summary>
    public class SingleRowButtonApplyCancel : SingleRow
    {
        public event EventHandler OnApplyPressed;
        public event EventHandler OnCancelPressed;

        public SingleRowButtonApplyCancel(string applyText, string cancelText, bool applyEnabled, bool cancelEnabled)
            : base("", new Button { Text = applyText, Enabled = applyEnabled })
        {
            var cancel = new Button { Text = cancelText, Enabled = cancelEnabled, Dock = DockStyle.Right };
            Controls.Add(cancel);
            Controls[0].Click += (s, e) => OnApplyPressed?.Invoke(this, e);
            cancel.Click += (s, e) => OnCancelPressed?.Invoke(this, e);
        }
    }
}
