/*
 * Adapts a TabDialogControl to IContentPresenter. ShowView adds a view as a tab and returns a
 * disposable that removes it and selects the first remaining tab, while ActivateTab selects a tab.
 * Show and ShowModal place dialogs relative to the Window that contains the control, finding it by
 * walking visual ancestors and retrying the search if it was not found earlier.
 */
using System;
using UtilsCommon;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using Ixnotro.Common;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using UtilsDisposables;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using UtilsWpf;

namespace PerChannelDialog
{
    public class TabItemPresenter:
        IContentPresenter
    {
        private readonly TabDialogControl _view;
        /// <summary>
        /// The cached containing window. It may be null at construction, in which case Show and
        /// ShowModal search again.
        /// </summary>
        private Window _wnd;

        public TabItemPresenter(TabDialogControl view)
        {
            _view = view;

            _wnd = FrameworkElementEx.FindVisualAncestor<Window>(view);

            if (_wnd != null)
            {
                var helper = new WindowInteropHelper(_wnd); // get the window handle ...
                // Owner keeps its default value of 0 when no window is found at construction, and
                // it is not updated later.
                Owner = helper.Handle.ToInt64();
            }
        }

        public void ActivateTab(FrameworkElement view)
        {
            // Views that are not HeaderedContentControl are ignored.
            if(view is HeaderedContentControl hcc)
                _view.ActiveDocument = hcc;
        }

        public long  Owner { get; }

        public IDisposable ShowView(FrameworkElement view)
        {
            if (view is HeaderedContentControl tab)
            {
                _view.AddTab(tab);

                return Disposable.Create(() =>
                {
                    _view.RemoveTab(tab);

                    // After removal, the first remaining tab becomes active. If none remain, doc
                    // is null, the type pattern in ActivateTab fails and nothing is selected.
                    var doc = _view.UiControlsTabs
                                      .FirstOrDefault();

                    ActivateTab(doc);
                });
            }

            // A non-tab view is never added, so an empty disposable is returned and disposing it
            // does nothing.
            Console.WriteLine("not a HeaderedContentControl");

            return Disposable.Empty;
        }

        public void Show(DialogWindow dlg, bool useOwner, bool showIcon = false)
        {
            // When useOwner is false, no owner or startup position is set.
            if(useOwner)
            {
                if(_wnd == null)
                {
                    _wnd = FrameworkElementEx.FindVisualAncestor<Window>(_view);
                }

                if(_wnd != null)
                {
                    dlg.Owner = _wnd;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    // Without an owner window, the dialog is kept above other windows and centered
                    // on the screen.
                    dlg.Topmost = true;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

            }

            dlg.ShowInTaskbar = showIcon;
            dlg.Show();
        }

        public void Close(DialogWindow dlg, object param)
        {
            try
            {
                // A null param closes the dialog without a result. Any exception from closing is
                // written to the console, and the owner window is reactivated in every case.
                if(param==null)
                { dlg.Close(); }
                else
                {
                    dlg.Close(param);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }


            _wnd?.Activate();
        }

        public T ShowModal<T>(DialogWindow dlg)
        {
            if(_wnd == null)
            {
                _wnd = FrameworkElementEx.FindVisualAncestor<Window>(_view);
            }

            if(_wnd != null)
            {
                dlg.Owner = _wnd;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            }
            else
            {
                dlg.Topmost = true;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }



            // ShowDialog blocks until the dialog closes.
            var ret = dlg.ShowDialog();

            // Only an explicit false returns default(T). A true or null result casts dlg.Result to
            // T and reactivates the owner window.
            if (ret == false)
                return default(T) ;

            _wnd?.Activate();
            return (T)dlg.Result;
        }
    }
}
