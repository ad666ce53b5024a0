/*
 * Keeps an open Popup placed correctly while its parent Window moves. Each LocationChanged seen
 * while the popup is open builds a reposition action and applies it to the popup.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UtilsDisposables;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class PopupPositionBehavior : ReloadBehavior<Popup>
    {
        public static readonly DependencyProperty ParentProperty = PropDpEx.Register("Parent");

        public Window? Parent
        {
            get => (Window?)GetValue(ParentProperty);
            set => SetValue(ParentProperty, value);
        }

        public PopupPositionBehavior()
            : base(ParentProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var c = new CompositeTrack();

            // Moves while the popup is closed are filtered out.
            Parent.ObserveLocationChanged().Where(_ => AssociatedObject.IsOpen).Subscribe(
                    it => InitPopupReposition()(AssociatedObject),
                    e => LoggerEx.Log(e),
                    c
                );

            return c;
        }


        private static Action<Popup> InitPopupReposition()
        {
            // Looks up Popup's non-public Reposition method by reflection on every move; when it
            // is found, calling it recomputes the placement directly.
            var repositionMethod = typeof(Popup).GetMethod("Reposition", BindingFlags.NonPublic | BindingFlags.Instance);
            if (repositionMethod != null)
            {
                return popup => repositionMethod.Invoke(popup, null);
            }
            else
            {
                // Without that method, the popup is closed, then reopened 1 ms later, which makes
                // WPF place it again relative to the moved window.
                return
                    async _popup =>
                    {
                        _popup.IsOpen = false;
                        await Task.Delay(TimeSpan.FromMilliseconds(1));
                        _popup.IsOpen = true;
                    };
            }
        }
    }
}
