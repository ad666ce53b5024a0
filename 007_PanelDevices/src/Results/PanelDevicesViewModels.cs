/*
 * Result type for the devices panel view model, with six actions plus skip. Open the manual add
 * dialog, open the resolution popup, open the not-working popup, add a channel for a
 * VideoDeviceModel, remove the device with a given Guid, and refresh. The static factories build
 * each case, Merge joins the panel's streams of actions and drops skips, and Match sends each
 * instance to the one matching handler out of six. Handlers are matched by position, so the three
 * Unit handlers at the start and the Unit refresh handler at the end must be passed in the
 * declared order.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Types;

namespace PanelDevices.Results
{
    internal class PanelDevicesViewModels : DependencyObject
    {

        public abstract class Result
        {
            /// <summary>
            /// Every caller supplies all six handlers. Four of them take Unit, so swapping the
            /// positions of those handlers still compiles but runs the wrong one.
            /// </summary>
            public abstract T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh);


            /// <summary>
            /// SkipResult values are removed here, so subscribers see only the six real actions.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));
            

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithOpenAddManual(Unit openAddManual) =>
                new OpenAddManualResult(openAddManual);

            public static Result ReturnWithOpenResolutionPopup(Unit openResolutionPopup) =>
                new OpenResolutionPopupResult(openResolutionPopup);

            public static Result ReturnWithOpenNotWorkingPopup(Unit openNotWorkingPopup) =>
                new OpenNotWorkingPopupResult(openNotWorkingPopup);

            public static Result ReturnWithAddChannel(VideoDeviceModel addChannel) =>
                new AddChannelResult(addChannel);

            public static Result ReturnWithRemoveDevice(Guid removeDevice) =>
                new RemoveDeviceResult(removeDevice);

            public static Result ReturnWithRefresh(Unit refresh) =>
                new RefreshResult(refresh);


            public class SkipResult : Result
            {
                /// <summary>
                /// Calls no handler and returns default(T).
                /// </summary>
                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) => 
                    default;
            }

            public class OpenAddManualResult : Result
            {
                private readonly Unit _openAddManual;

                public OpenAddManualResult(Unit openAddManual)=>
                    _openAddManual = openAddManual;

                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) =>
                    openAddManual(_openAddManual);
            }

            public class OpenResolutionPopupResult : Result
            {
                private readonly Unit _openResolutionPopup;

                public OpenResolutionPopupResult(Unit openResolutionPopup) => 
                    _openResolutionPopup = openResolutionPopup;

                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) =>
                    openResolutionPopup(_openResolutionPopup);
            }

            public class OpenNotWorkingPopupResult : Result
            {
                private readonly Unit _openNotWorkingPopup;

                public OpenNotWorkingPopupResult(Unit openNotWorkingPopup) => 
                    _openNotWorkingPopup = openNotWorkingPopup;

                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) => 
                    openNotWorkingPopup(_openNotWorkingPopup);
            }

            /// <summary>
            /// Holds the VideoDeviceModel that is passed to the fourth handler.
            /// </summary>
            public class AddChannelResult : Result
            {
                private readonly VideoDeviceModel _addChannel;

                public AddChannelResult(VideoDeviceModel addChannel)=>
                    _addChannel = addChannel;

                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) => 
                    addChannel(_addChannel);
            }

            /// <summary>
            /// Holds the Guid of the device to remove, which is passed to the fifth handler.
            /// </summary>
            public class RemoveDeviceResult : Result
            {
                private readonly Guid _removeDevice;

                public RemoveDeviceResult(Guid removeDevice)=>
                    _removeDevice = removeDevice;

                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) => 
                    removeDevice(_removeDevice);
            }

            /// <summary>
            /// Calls the last handler, which is a different parameter from the three Unit handlers
            /// at the start.
            /// </summary>
            public class RefreshResult : Result
            {
                private readonly Unit _refresh;

                public RefreshResult(Unit refresh) => 
                    _refresh = refresh;

                public override T Match<T>(Func<Unit, T> openAddManual, Func<Unit, T> openResolutionPopup, Func<Unit, T> openNotWorkingPopup, Func<VideoDeviceModel, T> addChannel, Func<Guid, T> removeDevice, Func<Unit, T> refresh) => 
                    refresh(_refresh);
            }
        }
    }
}
