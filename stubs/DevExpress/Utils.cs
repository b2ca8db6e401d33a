// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// DevExpress.Utils: formatting, appearance and mouse-event helpers shared by the editors and the grid.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum DefaultBoolean { True, False, Default }

    /// <summary>Display/edit format: FormatString is either a .NET format ("N0", "d") or a composite one ("{0:c2}").</summary>
    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;
        public FormatType FormatType { get; set; }

        internal bool IsEmpty { get { return FormatType == FormatType.None || string.IsNullOrEmpty(FormatString); } }

        internal string Format(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            if (IsEmpty) return Convert.ToString(value);
            if (FormatString.Contains("{")) return string.Format(FormatString, value);
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(FormatString, null) : Convert.ToString(value);
        }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        private readonly AppearanceObject owner;
        private HorzAlignment hAlignment;

        internal TextOptions(AppearanceObject owner) { this.owner = owner; }

        public HorzAlignment HAlignment
        {
            get { return hAlignment; }
            set { hAlignment = value; owner.OnChanged(); }
        }
    }

    /// <summary>Font, colours and text alignment of a control or grid cell; owners apply it on Changed.</summary>
    public class AppearanceObject
    {
        private Font font;
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;

        public AppearanceObject()
        {
            Options = new AppearanceOptions();
            TextOptions = new TextOptions(this);
        }

        public event EventHandler Changed;

        public AppearanceOptions Options { get; private set; }
        public TextOptions TextOptions { get; private set; }

        public Font Font { get { return font; } set { font = value; OnChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; OnChanged(); } }
        public Color BackColor { get { return backColor; } set { backColor = value; OnChanged(); } }

        internal void OnChanged()
        {
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>Maps HAlignment onto a TextBox/cell alignment; null when left at Default.</summary>
        internal HorizontalAlignment? HorizontalAlignment
        {
            get
            {
                switch (TextOptions.HAlignment)
                {
                    case HorzAlignment.Near: return System.Windows.Forms.HorizontalAlignment.Left;
                    case HorzAlignment.Center: return System.Windows.Forms.HorizontalAlignment.Center;
                    case HorzAlignment.Far: return System.Windows.Forms.HorizontalAlignment.Right;
                    default: return null;
                }
            }
        }
    }

    /// <summary>Mouse arguments the grid passes to Click/DoubleClick handlers (declared as EventHandler).</summary>
    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta)
        {
        }

        public bool Handled { get; set; }
    }
}
