// Stand-in for the ALSAVIA.WinFormUI control library, written from the product's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ALSAVIA.WinFormUI
{
    /// <summary>
    /// A borderless MDI container that shows its children as tabs in its own caption strip.
    /// The children are real MDI children, hosted without a border and filling the client area.
    /// </summary>
    public class ZFormMdi : Form
    {
        private readonly CaptionStrip caption;
        private Color captionColorStart = Color.FromArgb(231, 236, 245);
        private Color captionColorEnd = Color.FromArgb(205, 216, 235);
        private bool dropDown;
        private bool childVetoedClose;
        private bool closing;
        private ZFormChild selected;

        public ZFormMdi()
        {
            FormBorderStyle = FormBorderStyle.None;
            IsMdiContainer = true;
            // Added here, before any control of a derived form, so it docks first (topmost).
            caption = new CaptionStrip(this);
            Controls.Add(caption);
        }

        public event Action OnCloseBoxClick;

        public event Action<object> OnDropDownClick;

        public Color CaptionColorStart
        {
            get { return captionColorStart; }
            set
            {
                captionColorStart = value;
                caption.Invalidate(true);
            }
        }

        public Color CaptionColorEnd
        {
            get { return captionColorEnd; }
            set
            {
                captionColorEnd = value;
                caption.Invalidate(true);
            }
        }

        public bool DropDwon
        {
            get { return dropDown; }
            set
            {
                dropDown = value;
                caption.PerformLayout();
            }
        }

        public ZFormChild SelectedChild
        {
            get { return selected; }
        }

        public void AddTableForm(ZFormChild child)
        {
            child.MdiForm = this;
            if (caption.IndexOf(child) < 0)
            {
                child.FormBorderStyle = FormBorderStyle.None;
                child.MdiParent = this;
                // Dock Fill, not WindowState.Maximized: Mono shifts a maximised child by a
                // phantom border, restores the previous one on each switch and adds a control-box
                // menu bar to this form.
                child.WindowState = FormWindowState.Normal;
                child.Dock = DockStyle.Fill;
                child.FormClosing += Child_FormClosing;
                child.FormClosed += Child_Gone;
                child.Disposed += Child_Gone;
                caption.AddTab(child);
                child.Show();
            }
            SelectTab(child);
        }

        internal void SelectTab(ZFormChild child)
        {
            if (child == selected)
            {
                return;
            }
            ZFormChild previous = selected;
            selected = child;
            caption.Invalidate(true);
            child.BringToFront();
            if (ActiveMdiChild != child)
            {
                child.Activate();
            }
            previous?.RaiseFormDeactivate();
            child.RaiseFormActive();
        }

        internal void CaptionButtonClicked(CaptionGlyph glyph, Control button)
        {
            switch (glyph)
            {
                case CaptionGlyph.DropDown:
                    OnDropDownClick?.Invoke(button);
                    break;
                case CaptionGlyph.Minimize:
                    WindowState = FormWindowState.Minimized;
                    break;
                case CaptionGlyph.Maximize:
                    WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
                    break;
                case CaptionGlyph.Close:
                    OnCloseBoxClick?.Invoke();
                    // Deferred, so the form is not disposed inside the button's mouse handler.
                    BeginInvoke(new Action(Close));
                    break;
            }
        }

        protected override void OnMdiChildActivate(EventArgs e)
        {
            base.OnMdiChildActivate(e);
            if (closing)
            {
                return;
            }
            var child = ActiveMdiChild as ZFormChild;
            if (child != null && caption.IndexOf(child) >= 0)
            {
                SelectTab(child);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The framework first asks every MDI child (CloseReason.MdiFormClosing) and hands a
            // child's veto to this form as a pre-set e.Cancel. Children such as an always-open
            // start page veto every close, so that veto is dropped here and only this form's own
            // FormClosing handlers decide.
            if (childVetoedClose)
            {
                e.Cancel = false;
                childVetoedClose = false;
            }
            base.OnFormClosing(e);
            // Mono then closes the children with CloseReason.UserClosing; no neighbour is
            // selected for them.
            closing = !e.Cancel;
        }

        private void Child_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.MdiFormClosing && e.Cancel)
            {
                childVetoedClose = true;
            }
        }

        // Mono disposes a closed MDI child before raising its FormClosed, so both are handled.
        private void Child_Gone(object sender, EventArgs e)
        {
            RemoveChild((ZFormChild)sender, !closing && !IsDisposed && !Disposing);
        }

        private void RemoveChild(ZFormChild child, bool selectNeighbour)
        {
            int index = caption.IndexOf(child);
            if (index < 0)
            {
                return;
            }
            child.FormClosing -= Child_FormClosing;
            child.FormClosed -= Child_Gone;
            child.Disposed -= Child_Gone;
            caption.RemoveTab(index);
            if (child != selected)
            {
                return;
            }
            selected = null;
            if (selectNeighbour && caption.Tabs.Count > 0)
            {
                SelectTab(caption.Tabs[Math.Min(index, caption.Tabs.Count - 1)].Child);
            }
        }
    }
}
