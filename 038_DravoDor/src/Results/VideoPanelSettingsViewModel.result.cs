/*
 * Defines VideoPanelSettingsViewModel.Result with two outcomes, carrying either a
 * VideoLayoutsTypes value or a PlayerType value, plus a skip case. The factories wrap the value in
 * SetPanelTypeResult or SetPlayerTypeResult. Merge joins result streams and drops SkipResult, and
 * Match passes the stored value to setPanelType or setPlayerType.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Resources.Defines;

namespace DravoDor.Results
{
    /// <summary>
    /// The outer class derives from the WPF DependencyObject, but the nested Result does not
    /// inherit from it. Result instances are therefore ordinary objects without the thread affinity
    /// a DependencyObject carries.
    /// </summary>
    public class VideoPanelSettingsViewModel : DependencyObject
    {
        public abstract class Result
        {
            /// <summary>
            /// The two handlers take different parameter types, so passing them in swapped order
            /// fails to compile. Each case invokes only its own handler, and SkipResult invokes
            /// neither and returns default(T).
            /// </summary>
            public abstract T Match<T>(Func<VideoLayoutsTypes, T> setPanelType, Func<PlayerType, T> setPlayerType);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            }

            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithSetPanelType(VideoLayoutsTypes setPanelType)
            {
                return new SetPanelTypeResult(setPanelType);
            }
            
            public static Result ReturnWithSetPlayerType(PlayerType setPlayerType)
            {
                return new SetPlayerTypeResult(setPlayerType);
            }
            
            protected Result() { }

            public class SkipResult : Result
            {
                public override T Match<T>(
                    Func<VideoLayoutsTypes, T> setPanelType,
                    Func<PlayerType, T> setPlayerType)
                {
                    return default;
                }
            }

            public class SetPanelTypeResult : Result
            {
                private readonly VideoLayoutsTypes _setPanelType;

                public SetPanelTypeResult(VideoLayoutsTypes setPanelType)
                {
                    _setPanelType = setPanelType;
                }

                public override T Match<T>(
                    Func<VideoLayoutsTypes, T> setPanelType,
                    Func<PlayerType, T> setPlayerType)
                {
                    return setPanelType(_setPanelType);
                }
            }

            public class SetPlayerTypeResult : Result
            {
                private readonly PlayerType _setPlayerType;

                public SetPlayerTypeResult(PlayerType setPlayerType)
                {
                    _setPlayerType = setPlayerType;
                }

                public override T Match<T>(
                    Func<VideoLayoutsTypes, T> setPanelType,
                    Func<PlayerType, T> setPlayerType)
                {
                    return setPlayerType(_setPlayerType);
                }
            }
        }
    }
}
