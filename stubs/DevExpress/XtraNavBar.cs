// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// DevExpress.XtraNavBar: a side navigation bar drawn as a scrollable panel with a header button
// per group (click to expand/collapse) and a flat button per item link.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
    public enum NavBarGroupStyle { Default, SmallIconsText, LargeIconsText, SmallIconsList, LargeIconsList, ControlContainer }

    public class NavBarLinkEventArgs : EventArgs
    {
        public NavBarLinkEventArgs(NavBarItemLink link) { Link = link; }

        public NavBarItemLink Link { get; private set; }
    }

    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    public class NavPaneOptions
    {
        /// <summary>
        /// Only stored: nothing in this stub reads it. In DevExpress it sets the width of the
        /// navigation pane when expanded.
        /// </summary>
        public int ExpandedWidth { get; set; }
    }

    /// <summary>A clickable entry. LinkClicked is raised (sender: the item) only while Enabled.</summary>
    public class NavBarItem
    {
        private string caption = string.Empty;
        private bool enabled = true;
        private Image largeImage;

        internal NavBarControl NavBar { get; set; }

        public string Name { get; set; }
        public string Hint { get; set; }
        public bool CanDrag { get; set; } = true;

        public string Caption { get { return caption; } set { caption = value ?? string.Empty; Changed(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Changed(); } }
        public Image LargeImage { get { return largeImage; } set { largeImage = value; Changed(); } }

        public event NavBarLinkEventHandler LinkClicked;

        internal void RaiseLinkClicked(NavBarLinkEventArgs e)
        {
            var handler = LinkClicked;
            if (handler != null) handler(this, e);
        }

        private void Changed()
        {
            if (NavBar != null) NavBar.RefreshItem(this);
        }
    }

    /// <summary>An appearance of an item inside a group.</summary>
    public class NavBarItemLink
    {
        public NavBarItemLink(NavBarItem item) { Item = item; }

        public NavBarItem Item { get; private set; }
        public NavBarGroup Group { get; internal set; }
    }

    public class NavLinkCollection : Collection<NavBarItemLink>
    {
        private readonly NavBarGroup group;

        internal NavLinkCollection(NavBarGroup group) { this.group = group; }

        public void AddRange(NavBarItemLink[] links)
        {
            foreach (var link in links) Add(link);
        }

        protected override void InsertItem(int index, NavBarItemLink item)
        {
            item.Group = group;
            base.InsertItem(index, item);
            group.Changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            group.Changed();
        }
    }

    public class NavBarGroup
    {
        private string caption = string.Empty;
        private bool expanded;

        public NavBarGroup() { ItemLinks = new NavLinkCollection(this); }

        internal NavBarControl NavBar { get; set; }

        public string Name { get; set; }
        public NavBarGroupStyle GroupStyle { get; set; }
        public NavLinkCollection ItemLinks { get; private set; }

        public string Caption { get { return caption; } set { caption = value ?? string.Empty; Changed(); } }
        public bool Expanded { get { return expanded; } set { expanded = value; Changed(); } }

        internal void Changed()
        {
            if (NavBar != null) NavBar.Rebuild();
        }
    }

    public class NavGroupCollection : Collection<NavBarGroup>
    {
        private readonly NavBarControl navBar;

        internal NavGroupCollection(NavBarControl navBar) { this.navBar = navBar; }

        public void AddRange(NavBarGroup[] groups)
        {
            foreach (var group in groups) Add(group);
        }

        protected override void InsertItem(int index, NavBarGroup item)
        {
            item.NavBar = navBar;
            base.InsertItem(index, item);
            navBar.Rebuild();
        }

        protected override void RemoveItem(int index)
        {
            this[index].NavBar = null;
            base.RemoveItem(index);
            navBar.Rebuild();
        }
    }

    public class NavItemCollection : Collection<NavBarItem>
    {
        private readonly NavBarControl navBar;

        internal NavItemCollection(NavBarControl navBar) { this.navBar = navBar; }

        public void AddRange(NavBarItem[] items)
        {
            foreach (var item in items) Add(item);
        }

        protected override void InsertItem(int index, NavBarItem item)
        {
            item.NavBar = navBar;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// Shows each group as a header with its links below (when Expanded). Clicking an enabled link
    /// raises the item's LinkClicked and then the control's LinkClicked. Disabled items are greyed
    /// out and do not react; Enabled/Caption/LargeImage changes update the buttons in place.
    /// </summary>
    public class NavBarControl : Panel, ISupportInitialize
    {
        private readonly Dictionary<NavBarItemLink, Button> linkButtons = new Dictionary<NavBarItemLink, Button>();
        private readonly ToolTip toolTip = new ToolTip();
        private int initCount;

        public NavBarControl()
        {
            Groups = new NavGroupCollection(this);
            Items = new NavItemCollection(this);
            OptionsNavPane = new NavPaneOptions();
            AutoScroll = true;
            BackColor = SystemColors.Window;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public NavGroupCollection Groups { get; private set; }
        public NavItemCollection Items { get; private set; }
        public NavPaneOptions OptionsNavPane { get; private set; }
        public NavBarGroup ActiveGroup { get; set; }
        /// <summary>
        /// Stored but never shown here. In DevExpress it is the hint of the navigation pane's
        /// content button.
        /// </summary>
        public string ContentButtonHint { get; set; }

        public event NavBarLinkEventHandler LinkClicked;

        public void BeginInit() { initCount++; }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            Rebuild();
        }

        internal void Rebuild()
        {
            if (initCount > 0) return;
            SuspendLayout();
            var old = new List<Control>();
            foreach (Control control in Controls) old.Add(control);
            Controls.Clear();
            foreach (var control in old) control.Dispose();
            linkButtons.Clear();
            toolTip.RemoveAll();

            foreach (var group in Groups)
            {
                var header = new Button
                {
                    Text = group.Caption,
                    TextAlign = ContentAlignment.MiddleLeft,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = SystemColors.ControlDark,
                    ForeColor = SystemColors.ControlLightLight,
                    Font = new Font(Font, FontStyle.Bold),
                    Height = Font.Height + 10,
                    TabStop = false,
                    Tag = group,
                };
                var owner = group;
                header.Click += (s, e) => owner.Expanded = !owner.Expanded;
                Controls.Add(header);
                if (!group.Expanded) continue;

                foreach (var link in group.ItemLinks)
                {
                    var button = new Button { FlatStyle = FlatStyle.Flat, BackColor = BackColor, Tag = link };
                    button.FlatAppearance.BorderSize = 0;
                    var clicked = link;
                    button.Click += (s, e) => OnLinkClicked(clicked);
                    linkButtons[link] = button;
                    link.Item.NavBar = this;
                    UpdateButton(link, button);
                    Controls.Add(button);
                }
            }
            ResumeLayout(true);
        }

        private void UpdateButton(NavBarItemLink link, Button button)
        {
            var item = link.Item;
            button.Text = item.Caption;
            button.Enabled = item.Enabled;
            button.Image = item.LargeImage;
            // Only SmallIconsText gets the small layout with the image beside the text. DevExpress
            // also draws small icons for SmallIconsList, which this stub lays out large.
            bool large = link.Group == null || link.Group.GroupStyle != NavBarGroupStyle.SmallIconsText;
            button.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            button.ImageAlign = large ? ContentAlignment.TopCenter : ContentAlignment.MiddleLeft;
            button.TextAlign = large ? ContentAlignment.BottomCenter : ContentAlignment.MiddleLeft;
            int imageHeight = item.LargeImage != null ? item.LargeImage.Height : 0;
            button.Height = large ? imageHeight + Font.Height + 14 : Math.Max(imageHeight, Font.Height) + 10;
            toolTip.SetToolTip(button, item.Hint);
        }

        internal void RefreshItem(NavBarItem item)
        {
            foreach (var pair in linkButtons)
                if (pair.Key.Item == item) UpdateButton(pair.Key, pair.Value);
        }

        private void OnLinkClicked(NavBarItemLink link)
        {
            if (!link.Item.Enabled) return;
            var args = new NavBarLinkEventArgs(link);
            link.Item.RaiseLinkClicked(args);
            var handler = LinkClicked;
            if (handler != null) handler(this, args);
        }

        /// <summary>Stacks headers and links from the top, full width.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            int y = AutoScrollPosition.Y;
            int width = ClientSize.Width;
            foreach (Control control in Controls)
            {
                control.SetBounds(0, y, width, control.Height);
                y += control.Height + (control.Tag is NavBarGroup ? 2 : 0);
            }
            AutoScrollMinSize = new Size(0, y - AutoScrollPosition.Y);
            base.OnLayout(levent);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
