/*
 * Defines the result type a calibration flow can end with: cancelled, done with an analytics
 * model, a request for a snapshot, or a skip marker. Each case is a subclass of the nested
 * abstract Result, and consumers read a result through Match, passing one handler per case so that
 * the case picks which handler runs. Results are built through the static factory methods and can
 * be combined from several observable sources with Merge, which drops the skip marker before
 * anything downstream sees it. CalibrationViewModel itself holds no state and only serves as the
 * enclosing type.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Models;

namespace Garlebex.Calibration.Results
{
    public class CalibrationViewModel
    {
        #region Constructor

        public CalibrationViewModel()
        {

        }

        #endregion

        #region Public types

        /// <summary>
        /// Base of the result cases; a caller that needs to act on a result calls Match instead of
        /// testing the runtime type.
        /// </summary>
        public abstract class Result
        {
            #region Public methods

            /// <summary>
            /// Each case calls exactly one of the three handlers with its stored value and returns
            /// what that handler returns. For example, a DoneResult built from model m returns
            /// done(m), and the other two handlers are not called.
            /// </summary>
            public abstract T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done, Func<Unit, T> requestSnapshot);

            #endregion

            #region Factory methods

            /// <summary>
            /// Merges all given streams into one and filters out every SkipResult, so subscribers
            /// only receive cancel, done or snapshot-request results. A source can therefore emit
            /// SkipReturn() to mean "nothing to report" without any effect downstream.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) => Observable.Merge(param).Where(it => !(it is SkipResult));
            /// <summary>
            /// Produces the marker that Merge removes; outside Merge its Match yields default(T).
            /// </summary>
            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithCancel(Unit Cancel) => new CancelResult(Cancel);
            public static Result ReturnWithDone(AnalyticsModel done) => new DoneResult(done);
            public static Result ReturnWithRequestSnapshot(Unit requestSnapshot) => new RequestSnapshotResult(requestSnapshot);

            #endregion

            #region Constructor

            /// <summary>
            /// Protected so that new results come from the factory methods or from a subclass.
            /// </summary>
            protected Result() { }

            #endregion

            #region Public types

            public class SkipResult : Result
            {
                #region Public methods

                /// <summary>
                /// No handler is called; the caller gets default(T), for example null for a
                /// reference type or false for bool.
                /// </summary>
                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done, Func<Unit, T> requestSnapshot) => default;

                #endregion
            }

            public class CancelResult : Result
            {
                #region Private fields

                /// <summary>
                /// Unit carries no data; it is kept so that the cancel handler has the same shape
                /// as the other handlers.
                /// </summary>
                private readonly Unit _Cancel;

                #endregion

                #region Constructor

                public CancelResult(Unit Cancel)
                {
                    _Cancel = Cancel;
                }

                #endregion

                #region Public methods

                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done, Func<Unit, T> requestSnapshot) => Cancel(_Cancel);

                #endregion
            }

            public class DoneResult : Result
            {
                #region Private fields

                private readonly AnalyticsModel _done;

                #endregion

                #region Constructor

                public DoneResult(AnalyticsModel done)
                {
                    _done = done;
                }

                #endregion

                #region Public methods

                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done, Func<Unit, T> requestSnapshot) => done(_done);

                #endregion
            }

            public class RequestSnapshotResult : Result
            {
                #region Private fields

                private readonly Unit _requestSnapshot;

                #endregion

                #region Constructor

                public RequestSnapshotResult(Unit requestSnapshot)
                {
                    _requestSnapshot = requestSnapshot;
                }

                #endregion

                #region Public methods

                /// <summary>
                /// Passes the stored Unit to the snapshot-request handler.
                /// </summary>
                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done, Func<Unit, T> requestSnapshot) => requestSnapshot(_requestSnapshot);
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
