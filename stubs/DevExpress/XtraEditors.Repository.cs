// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// DevExpress.XtraEditors.Repository: the "Properties" objects of the editors, also usable as grid column editors.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings. The owning editor listens to Changed and applies what it can show.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        /// <summary>
        /// AutoHeight is only stored in this stub, whereas in DevExpress it makes the editor's
        /// height fit its font and content.
        /// </summary>
        public bool AutoHeight { get; set; } = true;

        internal event EventHandler Changed;

        protected void OnChanged()
        {
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void BeginInit() { }
        public void EndInit() { OnChanged(); }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var item in items) Add(item);
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;

        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => OnChanged();
            DisplayFormat = new FormatInfo();
            EditFormat = new FormatInfo();
        }

        public MaskProperties Mask { get; private set; }
        public AppearanceObject Appearance { get; private set; }
        public FormatInfo DisplayFormat { get; private set; }
        public FormatInfo EditFormat { get; private set; }

        /// <summary>0 means no limit.</summary>
        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; OnChanged(); }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons = new EditorButtonCollection(); }

        public EditorButtonCollection Buttons { get; private set; }
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemDateEdit() { VistaTimeProperties = new RepositoryItemTimeEdit(); }

        private DateTime minValue = DateTime.MinValue;
        private DateTime maxValue = DateTime.MaxValue;

        public DateTime MinValue { get { return minValue; } set { minValue = value; OnChanged(); } }
        public DateTime MaxValue { get { return maxValue; } set { maxValue = value; OnChanged(); } }
        public RepositoryItemTimeEdit VistaTimeProperties { get; private set; }
    }

    /// <summary>Check box settings; in a grid column, CheckedChanged fires with the in-place CheckEdit as sender.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = string.Empty;

        public string Caption
        {
            get { return caption; }
            set { caption = value; OnChanged(); }
        }

        /// <summary>
        /// NullStyle is only stored in this stub, while DevExpress uses it to draw the check box
        /// when the edit value is null.
        /// </summary>
        public StyleIndeterminate NullStyle { get; set; }

        public event EventHandler CheckedChanged;

        internal void RaiseCheckedChanged(object editor)
        {
            var handler = CheckedChanged;
            if (handler != null) handler(editor, EventArgs.Empty);
        }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int minimum;
        private int maximum = 100;

        public int Minimum { get { return minimum; } set { minimum = value; OnChanged(); } }
        public int Maximum { get { return maximum; } set { maximum = value; OnChanged(); } }
    }
}
