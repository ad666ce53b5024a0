/*
 * Drives a configuration wizard that applies a video-analytics setup to an IVaModule. The view
 * binds ConfType and IsTopCamera through SetCommand and SetIsTopCameraCommand, and the stream from
 * Start pushes those choices into the dependency properties. SaveCommand looks up the preset
 * method for the current ConfType in _actions. That method writes a default rule model and preset
 * name to the module, and stores the Result that the stream then emits. FillDefaultRules builds
 * the shared model of two tripwires and one rule region.
 */
using VeldaNia.Calibration;
using VeldaNia.Common;
using Loggers;
using Player.Pipe.Dialogs.ConfigWizard.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using UtilsWpf;
using VAnalytics.CYVIVIA;
using VAnalytics.CYVIVIA.Model;
using Result = Player.Results.ConfigWizardViewModel.Result;

namespace Player.Pipe.Dialogs.ConfigWizard.ViewModels
{
    public class ConfigWizardViewModel : DependencyObject
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to VehiclesPeople, so a Save issued before any SetCommand applies the
        /// vehicles-and-people setup.
        /// </summary>
        public static readonly DependencyProperty ConfTypeProperty = PropDpEx.Register("ConfType", EConfigType.VehiclesPeople);
        public static readonly DependencyProperty IsTopCameraProperty = PropDpEx.Register("IsTopCamera");
		public static readonly DependencyProperty AiSupportedProperty = PropDpEx.Register("AiSupported");

		#endregion
		#region Data

		/// <summary>
		/// Maps each wizard choice to the preset method that configures the module. A ConfType
		/// outside these five keys would make the lookup in Start throw KeyNotFoundException inside
		/// the Save pipeline.
		/// </summary>
		private readonly Dictionary<EConfigType, Action<IVaModule>> _actions;
        private readonly BrandContract.IConfigWizard _configWizard;

		#endregion
		#region Properties

		public EConfigType   ConfType     { get => (EConfigType)GetValue(ConfTypeProperty  ); set => SetValue(ConfTypeProperty  , value); }
        public bool             IsTopCamera { get => (bool)       GetValue(IsTopCameraProperty); set => SetValue(IsTopCameraProperty, value); }
		public bool AiSupported { get => (bool)GetValue(AiSupportedProperty); set => SetValue(AiSupportedProperty, value); }

		#endregion
		#region Subjects

		public IObservableCommand<object>       SaveCommand        { get; }
        public IObservableCommand<EConfigType>  SetCommand         { get; }
        public IObservableCommand<bool>         SetIsTopCameraCommand { get; }

		#endregion

		/// <summary>
		/// Stays null until a preset method runs. Start filters out nulls, so nothing is emitted
		/// before the first Save.
		/// </summary>
		private Result Result { get; set; }

        /// <summary>
        /// Resolves the brand-specific wizard service once, here, because SetFaceDetection needs it
        /// to build the face model.
        /// </summary>
        public ConfigWizardViewModel(BrandContract.IServiceResources serviceResources, Action<Result> close)
        {
            _configWizard = serviceResources.GetSpecificInstance<BrandContract.IConfigWizard>();
			_actions = new()
			{
				[EConfigType.None]            = SetDisabled,
				[EConfigType.VehiclesPeople]  = SetVehiclesPeople,
				[EConfigType.People]          = SetPeople,
                [EConfigType.FaceDetect]      = SetFaceDetection,
                [EConfigType.Other]           = SetOther,
			};
            SaveCommand = new SubjectCommand<object>();
            SetCommand = new SubjectCommand<EConfigType>();
            SetIsTopCameraCommand = new SubjectCommand<bool>();
		}

        private void Match(Unit done, Unit calibrate)
		{
		}

		/// <summary>
		/// AiSupported is read once per Start call, so every preset choice made afterwards uses the
		/// module's AI support at that moment.
		/// </summary>
		public IObservable<Result> Start(IVaModule module)
		{
            AiSupported = module.GetAiSupported();

			// These two streams only update properties; their items are mapped to null below and
			// dropped, so they never produce a Result.
			var setTypeObs = SetCommand.Do(it => { ConfType = it; });
            var setTopCameraObs = SetIsTopCameraCommand.Do(it => { IsTopCamera = it; });
            // Runs the preset for the ConfType current at click time. An exception not caught
            // inside the preset method ends the whole merged stream with an error.
            var saveObs = SaveCommand.Do(it => _actions[ConfType](module));
            return Observable.Merge(new[]
            {
                setTypeObs.Select(_ => (Result)null),
                setTopCameraObs.Select(_ => (Result)null),
                saveObs  .Select(it => Result)
            }).Where(it => it != null);
        }

        #region Presets by types

        /// <summary>
        /// Turns analytics off rather than calibrating, which is why this is the only preset method
        /// that returns ReturnWithDone.
        /// </summary>
        private void SetDisabled(IVaModule module)
        {
            try
            {
                // Result is assigned before the module calls, and exceptions are logged and
                // swallowed, so Save still emits a Done result even when the module calls fail.
                Result = Result.ReturnWithDone(default);
                module.EnableAnlytics(false);
                module.SetPresets(AiSupported ? "AiUniversalPreset" : "DefaultPreset");
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        private void SetVehiclesPeople(IVaModule module)
        {
            var def = FillDefaultRules();
            module.SetModel(def);
            // Both branches return Calibrate; only the preset differs. With AI support the camera
            // position is ignored, and "AiUniversalPreset" is always used.
            if (AiSupported)
            {
                Result = Result.ReturnWithCalibrate(default);
                module.SetPresets("AiUniversalPreset");
            }
            else
            {
                Result = Result.ReturnWithCalibrate(default);
                module.SetPresets(IsTopCamera ? "TopCameraPreset" : "DefaultPreset");
            }
        }

        /// <summary>
        /// Example: with AiSupported false and IsTopCamera true, the module gets "TopCameraPreset";
        /// with AiSupported true, it gets "AiOverheadPreset".
        /// </summary>
        private void SetPeople(IVaModule module)
        {
            var def = FillDefaultRules();
            module.SetModel(def);
            if (AiSupported)
            {
                Result = Result.ReturnWithCalibrate(default);
                module.SetPresets(IsTopCamera ? "AiOverheadPreset" : "AiPeopleTiltedPreset");
            }
            else
            {
                Result = Result.ReturnWithCalibrate(default);
                module.SetPresets(IsTopCamera ? "TopCameraPreset" : "DefaultPreset");
            }
        }

        private void SetFaceDetection(IVaModule module)
        {
            Result = Result.ReturnWithCalibrate(default);
            var faceModel = FillDefaultRules();
            // The brand service receives the default model and returns the model actually sent to
            // the module, so face rules may replace or extend the defaults.
            faceModel = _configWizard.GetFaceModel(faceModel);
            module.SetModel(faceModel);
            module.SetPresets("FaceDetectionPreset");
        }

        /// <summary>
        /// Ignores AiSupported and chooses the preset only by IsTopCamera.
        /// </summary>
        private void SetOther(IVaModule module)
        {
            Result = Result.ReturnWithCalibrate(default);
            var def = FillDefaultRules();
            module.SetModel(def);
            module.SetPresets(IsTopCamera ? "TopCameraPreset" : "DefaultPreset");
        }

        /// <summary>
        /// Builds a new model on every call, with new Guids each time, so repeated saves never
        /// share rule instances.
        /// </summary>
        private ModelOnvif FillDefaultRules()
        {
            var model = new ModelOnvif(true);

            var tripwire1 = new TripwireOnvif
            {
                guid = Guid.NewGuid(),
                id   = 1
            };
            // The two tripwires are vertical segments mirrored about x = 0, at x = -0.7 and x =
            // 0.7. Both are set to count crossings in either direction.
            tripwire1.points.Add(new PointF(-0.7, 0.7));
            tripwire1.points.Add(new PointF(-0.7, -0.7));
            tripwire1.direction = TripwireDirectionType.Both;
            tripwire1.name      = Application.Current.TryFindResource("TripwireEnter")?.ToString();

            var tripwire2 = new TripwireOnvif
            {
                guid = Guid.NewGuid(),
                id   = 2
            };
            tripwire2.points.Add(new PointF(0.7, 0.7));
            tripwire2.points.Add(new PointF(0.7, -0.7));
            tripwire2.direction = TripwireDirectionType.Both;
            tripwire2.name      = Application.Current.TryFindResource("TripwireExit")?.ToString();

            model.tripwires.Add(tripwire1);
            model.tripwires.Add(tripwire2);

            var mask = new RuleRegionOnvif
            {
                id   = 1,
                guid = Guid.NewGuid(),
                name = Application.Current.TryFindResource("RuleRegion")?.ToString()
            };
            // The region is a square from -0.9 to 0.9 on both axes, listed corner by corner so the
            // polygon edges follow its outline.
            mask.points.Add(new PointF(-0.9, 0.9));
            mask.points.Add(new PointF(0.9, 0.9));
            mask.points.Add(new PointF(0.9, -0.9));
            mask.points.Add(new PointF(-0.9, -0.9));

            mask.rules.abandonedRule.enable = 0;

            mask.rules.loiteringRule.enable = 1;
            mask.rules.loiteringRule.time   = 10000;

            mask.rules.cashDeskRule.enable = 1;

            mask.rules.queueRule.enable            = 1;
            mask.rules.queueRule.crowdEnable       = 1;
            mask.rules.queueRule.crowdSizeMin      = 10;
            mask.rules.queueRule.timeTriggerCrowd  = 10000;

            mask.rules.runningRule.enable = 0;
            mask.rules.runningRule.speed  = 1.5;
            mask.rules.runningRule.time   = 1000;
            mask.rules.queueRule.enable = 1;

			model.ruleRegions.Add(mask);

            // Sets a horizontal reference marker with a fixed line and length in the same
            // coordinate space as the rules.
            model.HorizontalMarker          = new HorizontalMarkerF();
            model.HorizontalMarker.Line.P1  = new PointF(0.16, 0.58);
            model.HorizontalMarker.Line.P2  = new PointF(0, 0.62);
            model.HorizontalMarker.Length   = 0.5;

            return model;
        }

        #endregion
    }
}
