/*
 * Outcomes of the ONVIF channel dialog: cancel, select a profile carried as an
 * OnvifDeviceInfoModel, or skip. The static factories build each case, Merge joins the producers'
 * streams and drops skips, and Match sends each instance to the function for its case. Because
 * Match is abstract, every new case needs its own override.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;


namespace PanelDevices.Results
{
    internal class OnvifChannelDialogPresenter
    {

        public abstract class Result
        {
            /// <summary>
            /// Both functions must be supplied. Only the one for the concrete case runs, and its
            /// return value becomes the result of Match.
            /// </summary>
            public abstract T Match<T> (Func <Unit, T> cancel, Func<OnvifDeviceInfoModel, T>selectProfile);

            /// <summary>
            /// Filtering out SkipResult means a producer can emit SkipReturn when there is no
            /// outcome, and no subscriber ever sees it.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithCancel(Unit cancel) =>
                new CancelResult(cancel);

            public static Result ReturnWithSelectProfile(OnvifDeviceInfoModel selectProfile) =>
                new SelectProfileResult(selectProfile);


            public class SkipResult : Result
            {
                /// <summary>
                /// Calls neither function and returns default(T).
                /// </summary>
                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile) =>
                    default;
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel) => _cancel = cancel;

                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile)=>
                    cancel(_cancel);
            }

            public class SelectProfileResult : Result
            {
                private readonly OnvifDeviceInfoModel _selectProfile;

                public SelectProfileResult(OnvifDeviceInfoModel selectProfile) => 
                    _selectProfile = selectProfile;

                public override T Match<T>(Func<Unit, T> cancel, Func<OnvifDeviceInfoModel, T> selectProfile) =>
                    selectProfile(_selectProfile);
            }
        }
    }
}
