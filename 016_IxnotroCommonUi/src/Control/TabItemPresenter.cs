/*
 * Implements IContentPresenter by placing views into a TabbedControl as tabs rather than opening
 * windows. ShowView adds a HeaderedContentControl and returns a disposable whose disposal removes
 * that tab, ActivateTab makes such a view the active document, and any other view type is ignored.
 * The dialog members do nothing, and ShowModal returns the default of T.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Ixnotro.Common.Ui.Interfaces;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control
{
    public class TabItemPresenter : IContentPresenter
    {
        private readonly TabbedControl _view;

        public TabItemPresenter(TabbedControl view)
        {
            _view = view;

            // Owner is read once, at construction; if the view is not yet inside a Window's visual
            // tree, Owner stays 0.
            var wnd = view.FindVisualAncestor<System.Windows.Window>();
            if (wnd != null)
            {
                Owner = (long)new WindowInteropHelper(wnd).Handle;
            }
        }

        public void ActivateTab(FrameworkElement view)
        {
            if (view is HeaderedContentControl tc)
                _view.ActiveDocument = tc;
        }

        public long Owner { get; }

        public System.IDisposable ShowView(FrameworkElement view)
        {
            if (view is HeaderedContentControl tab)
            {
                _view.AddTab(tab);
                // Disposing removes the same tab instance; disposing twice just attempts a second
                // removal.
                return System.Reactive.Disposables.Disposable.Create(() => _view.RemoveTab(tab));
            }

            return System.Reactive.Disposables.Disposable.Empty;
        }

        public void Show(DialogWindow dlg, bool useOwner, bool showIco = false)
        {
        }

        public void Close(DialogWindow dlg, object param = null)
        {
        }

        public T ShowModal<T>(DialogWindow dlg)
        {
            return default;
        }
    }
}
