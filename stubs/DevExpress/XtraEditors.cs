// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// DevExpress.XtraEditors: forms, panels, buttons, labels and editors mapped onto their WinForms counterparts.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Adds nothing to Form in this stub, unlike the DevExpress XtraForm, which paints itself with
    /// the application's skin.
    /// </summary>
    public class XtraForm : Form
    {
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                // Every BorderStyles value other than NoBorder draws the same single-line border
                // in this stub, while DevExpress paints each style differently.
                base.BorderStyle = value == BorderStyles.NoBorder
                    ? System.Windows.Forms.BorderStyle.None
                    : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A panel with its Text drawn as a caption bar above the docked content.</summary>
    public class GroupControl : PanelControl
    {
        public GroupControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateCaptionPadding();
        }

        private int CaptionHeight { get { return Font.Height + 6; } }

        private void UpdateCaptionPadding()
        {
            Padding = new Padding(2, CaptionHeight + 1, 2, 2);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateCaptionPadding();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var caption = new Rectangle(0, 0, ClientSize.Width, CaptionHeight);
            using (var brush = new SolidBrush(SystemColors.ControlDark))
                e.Graphics.FillRectangle(brush, caption);
            using (var bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, Text, bold, Rectangle.Inflate(caption, -4, 0), SystemColors.ControlLightLight,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public class SplitterControl : Splitter
    {
    }

    /// <summary>A push button that shows its Image to the left of the text.</summary>
    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            UseVisualStyleBackColor = true;
        }
    }

    /// <summary>An auto-sized label whose Appearance font and colours are applied to it.</summary>
    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) =>
            {
                if (Appearance.Font != null) Font = Appearance.Font;
                if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
                if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
            };
        }

        public AppearanceObject Appearance { get; private set; }
    }

    /// <summary>
    /// A TextBox editor. EditValue is null when empty; with a Numeric mask typing is limited to
    /// numbers and EditValue is a decimal. Properties.MaxLength and the alignment are applied.
    /// </summary>
    public class TextEdit : TextBox
    {
        private readonly RepositoryItemTextEdit properties = new RepositoryItemTextEdit();

        public TextEdit()
        {
            properties.Changed += (s, e) => ApplyProperties();
        }

        public RepositoryItemTextEdit Properties { get { return properties; } }

        /// <summary>Enter moves the focus to the next control in tab order.</summary>
        public bool EnterMoveNextControl { get; set; }

        private bool IsNumeric { get { return properties.Mask.MaskType == MaskType.Numeric; } }

        public object EditValue
        {
            get
            {
                if (string.IsNullOrEmpty(Text)) return null;
                decimal number;
                if (IsNumeric && decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
                    return number;
                return Text;
            }
            set
            {
                Text = value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        private void ApplyProperties()
        {
            // A Properties.MaxLength of 0 becomes TextBox's default limit of 32767 characters in
            // this stub, whereas in DevExpress 0 means no limit.
            MaxLength = properties.MaxLength > 0 ? properties.MaxLength : 32767;
            var alignment = properties.Appearance.HorizontalAlignment;
            if (alignment.HasValue) TextAlign = alignment.Value;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (EnterMoveNextControl && e.KeyCode == Keys.Enter && !e.Alt && !e.Control)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                if (Parent != null) Parent.SelectNextControl(this, !e.Shift, true, true, true);
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (IsNumeric && !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                var format = CultureInfo.CurrentCulture.NumberFormat;
                var symbol = e.KeyChar.ToString();
                // Only the last character of EditMask is looked at: "n0" blocks the decimal
                // separator and "n2" allows it. DevExpress instead formats the text by the whole
                // mask.
                bool allowDecimals = !properties.Mask.EditMask.EndsWith("0", StringComparison.Ordinal);
                if (symbol != format.NegativeSign && !(allowDecimals && symbol == format.NumberDecimalSeparator))
                    e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }

    /// <summary>
    /// A date editor on a DateTimePicker (drop-down calendar). It can be empty: then it shows
    /// blank, EditValue is null and DateTime is DateTime.MinValue. Delete/Backspace empties it;
    /// picking or typing a date fills it. Properties.MinValue/MaxValue bound the value and
    /// DisplayFormat (or the edit mask) sets the shown format.
    /// </summary>
    public class DateEdit : DateTimePicker
    {
        private bool isNull = true;
        private bool updating;

        public DateEdit()
        {
            Properties = new RepositoryItemDateEdit();
            Properties.Changed += (s, e) => ApplyProperties();
            UpdateFormat();
        }

        public RepositoryItemDateEdit Properties { get; private set; }

        /// <summary>Enter moves the focus to the next control in tab order.</summary>
        public bool EnterMoveNextControl { get; set; }

        public object EditValue
        {
            get { return isNull ? null : (object)Value; }
            set
            {
                if (value == null || value is DBNull)
                {
                    SetNull(true);
                    return;
                }
                var date = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
                updating = true;
                try { Value = date < MinDate ? MinDate : date > MaxDate ? MaxDate : date; }
                finally { updating = false; }
                SetNull(false);
            }
        }

        public DateTime DateTime
        {
            get { return isNull ? DateTime.MinValue : Value; }
            set { EditValue = value; }
        }

        /// <summary>Empty while the editor is empty.</summary>
        public override string Text
        {
            get { return isNull ? string.Empty : base.Text; }
            set { base.Text = value; }
        }

        private void SetNull(bool value)
        {
            isNull = value;
            UpdateFormat();
        }

        private void UpdateFormat()
        {
            var format = !string.IsNullOrEmpty(Properties.DisplayFormat.FormatString)
                ? Properties.DisplayFormat.FormatString
                : Properties.Mask.EditMask;
            if (isNull)
            {
                Format = DateTimePickerFormat.Custom;
                CustomFormat = " ";
            }
            else if (!string.IsNullOrEmpty(format) && format.Length > 1 && !format.Contains("{"))
            {
                Format = DateTimePickerFormat.Custom;
                CustomFormat = format;
            }
            else
            {
                Format = DateTimePickerFormat.Short;
            }
        }

        private void ApplyProperties()
        {
            var min = Properties.MinValue < MinimumDateTime ? MinimumDateTime : Properties.MinValue;
            var max = Properties.MaxValue > MaximumDateTime ? MaximumDateTime : Properties.MaxValue;
            updating = true;
            try
            {
                if (max >= min)
                {
                    MinDate = MinimumDateTime;
                    MaxDate = max;
                    MinDate = min;
                }
            }
            finally
            {
                updating = false;
            }
            UpdateFormat();
        }

        protected override void OnValueChanged(EventArgs e)
        {
            if (!updating && isNull) SetNull(false);
            base.OnValueChanged(e);
        }

        protected override void OnCloseUp(EventArgs e)
        {
            if (isNull) SetNull(false);
            base.OnCloseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (EnterMoveNextControl && e.KeyCode == Keys.Enter && !e.Alt && !e.Control)
            {
                e.Handled = true;
                if (Parent != null) Parent.SelectNextControl(this, !e.Shift, true, true, true);
                return;
            }
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                e.Handled = true;
                SetNull(true);
                return;
            }
            if (isNull && ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)))
                SetNull(false);
            base.OnKeyDown(e);
        }
    }

    /// <summary>
    /// A CheckBox whose Properties.Caption is the text shown. Checked goes through CheckState so
    /// that CheckedChanged and CheckStateChanged are both raised (mono raises only the first when
    /// CheckBox.Checked is set), by code and by clicks alike.
    /// </summary>
    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            AutoCheck = false;
            Properties = new RepositoryItemCheckEdit();
            Properties.Changed += (s, e) => Text = Properties.Caption;
        }

        public RepositoryItemCheckEdit Properties { get; private set; }

        public new bool Checked
        {
            get { return base.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }
    }

    /// <summary>A ProgressBar; EditValue and Position set the value, Properties the range.</summary>
    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl()
        {
            Properties = new RepositoryItemProgressBar();
            Properties.Changed += (s, e) =>
            {
                Minimum = Properties.Minimum;
                Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
            };
        }

        public RepositoryItemProgressBar Properties { get; private set; }

        public int Position
        {
            get { return Value; }
            set { Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public object EditValue
        {
            get { return Position; }
            set { Position = value == null || value is DBNull ? Minimum : Convert.ToInt32(value, CultureInfo.CurrentCulture); }
        }
    }
}
