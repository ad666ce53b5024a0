/*
 * Hosts a settings view through injected add and remove callbacks, turning the host's apply and
 * cancel signals into one stream of yes/no results and removing the view when that stream ends.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Ui.Results;

namespace SettingsDialogPresenter
{
    public class CommonContextPresenter :ICommonSettingsPresenter
    {
        private readonly IObservable<object> _obsApply;
        private readonly IObservable<object> _obsCancel;
        private Action<UIElement> _add;
        private Action<UIElement> _remove;
        public CommonContextPresenter(Action<UIElement> add, Action<UIElement> remove, IObservable<object>obsApply, IObservable<object>obsCancel)
        {
            _add = add;
            _remove = remove;
            _obsApply = obsApply;
            _obsCancel = obsCancel;
        }
        public IObservable<YesNoResult.Result> Show(FrameworkElement view)
        {
            _add(view);

            // The view is added at call time, not on subscription; each apply or cancel signal
            // yields a result, and the view is removed on completion, error or disposal.
            return _obsApply.Select(_=> YesNoResult.Result.ReturnWithApply(Unit.Default))
                .Merge( _obsCancel.Select(_ => YesNoResult.Result.ReturnWithCancel(Unit.Default)))
                .Finally(() => _remove(view));
        }
    }
}
