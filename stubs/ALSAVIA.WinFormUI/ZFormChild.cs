// Stand-in for the ALSAVIA.WinFormUI control library, written from the product's callers.
using System;
using System.Windows.Forms;

namespace ALSAVIA.WinFormUI
{
    /// <summary>
    /// A form hosted as a tab of a <see cref="ZFormMdi"/>. The host raises the two events when
    /// its tab is selected or loses the selection.
    /// </summary>
    public class ZFormChild : Form
    {
        public ZFormMdi MdiForm { get; set; }

        public event Action OnFormActive;

        public event Action OnFormDeactivate;

        internal void RaiseFormActive()
        {
            OnFormActive?.Invoke();
        }

        internal void RaiseFormDeactivate()
        {
            OnFormDeactivate?.Invoke();
        }
    }
}
