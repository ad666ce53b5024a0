/*
 * Result type for the ONVIF channel dialog view model, with five cases: cancel, select a profile,
 * set credentials, refresh, and an internal skip. Factories create the cases, Merge joins the
 * dialog's streams of actions, and Match sends each case to one of four handler functions. Adding
 * a case means adding a parameter to Match, which changes the signature of all five overrides and
 * of every call to Match.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Types;

namespace PanelDevices.Results
{
    internal class OnvifChannelDialogViewModel : DependencyObject
    {

        public abstract class Result
        {
            /// <summary>
            /// Parameter order matters because the overrides choose a handler by its position: the
            /// third handler receives Credentials, and the fourth takes Unit for refresh.
            /// </summary>
            public abstract T Match<T>(Func<Unit, T> cancel, 
                Func<OnvifDeviceInfoModel, T>selectProfile, 
                Func<Credentials, T>setCredentials,
                Func<Unit, T>Refresh);


            /// <summary>
            /// The merged stream never contains a SkipResult, so the default returned by the skip
            /// case is never reached through this stream.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)=>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));
            

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithCancel(Unit cancel) =>
                new CancelResult(cancel);

            public static Result ReturnWithSelectProfile(OnvifDeviceInfoModel selectProfile) =>
                new SelectProfileResult(selectProfile);


            public static Result ReturnWithSetCredentials(Credentials setCredentials) =>
                new SetCredentialsResult(setCredentials);

            /// <summary>
            /// Unit has a single value, so the payload for a refresh only marks that a refresh
            /// happened.
            /// </summary>
            public static Result ReturnWithRefresh(Unit Refresh) =>
                new RefreshResult(Refresh);


            public class SkipResult : Result
            {
                /// <summary>
                /// Runs no handler and returns default(T).
                /// </summary>
                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile, Func<Credentials, T> setCredentials, Func<Unit, T> Refresh) =>
                    default;
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel) => _cancel = cancel;

                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile, Func<Credentials, T> setCredentials, Func<Unit, T> Refresh) =>
                    cancel(_cancel);
            }

            public class SelectProfileResult : Result
            {
                private readonly OnvifDeviceInfoModel _selectProfile;

                public SelectProfileResult(OnvifDeviceInfoModel selectProfile)=>
                    _selectProfile = selectProfile;

                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile, Func<Credentials, T> setCredentials, Func<Unit, T> Refresh) =>
                    selectProfile(_selectProfile);
            }


            /// <summary>
            /// Carries the Credentials value unchanged to the third handler.
            /// </summary>
            public class SetCredentialsResult : Result
            {
                private readonly Credentials _setCredentials;

                public SetCredentialsResult(Credentials setCredentials)=>
                    _setCredentials = setCredentials;

                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile, Func<Credentials, T> setCredentials, Func<Unit, T> Refresh) =>
                   setCredentials(_setCredentials);
            }


            public class RefreshResult : Result
            {
                /// <summary>
                /// The stored Unit is passed to the fourth handler.
                /// </summary>
                private readonly Unit _Refresh;

                public RefreshResult(Unit Refresh) => 
                    _Refresh = Refresh;

                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile, Func<Credentials, T> setCredentials, Func<Unit, T> Refresh) =>
                    Refresh(_Refresh);
            }
        }
    }
}
