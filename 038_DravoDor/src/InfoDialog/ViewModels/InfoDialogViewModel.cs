/*
 * Holds the info dialog's displayed values as dependency properties and fills them from the
 * streams passed to Start. Start sets the version at once. License fields and the location name
 * are updated as each item arrives. Items from those two streams map to skip results, while each
 * CloseCommand execution maps to a close result with Unit. All three are merged into the single
 * stream the presenter watches.
 */
using Ixnotro.Common.Types;
using DravoDor.Results;
using Result = DravoDor.Results.InfoDialogViewModel.Result;
using ValvoNia.Interfaces.Types;
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.InfoDialog.ViewModels
{
	class InfoDialogViewModel : DependencyObject 
	{
		void Match(Unit close)
		{
		}

		public static readonly DependencyProperty VersionProperty = PropDpEx.Register("Version");
		public static readonly DependencyProperty LicenseTypeProperty = PropDpEx.Register("LicenseType");
		public static readonly DependencyProperty RegisteredProperty = PropDpEx.Register("Registered", false);
		public static readonly DependencyProperty UserNameProperty = PropDpEx.Register("UserName");
		public static readonly DependencyProperty EmailProperty = PropDpEx.Register("Email");
		public static readonly DependencyProperty LocationNameProperty = PropDpEx.Register("LocationName");


		public string LocationName
		{
			get => (string)GetValue(LocationNameProperty); 
			set => SetValue(LocationNameProperty, value);
		}

		public string Version
		{
		    get => (string)GetValue(VersionProperty); 
		    set => SetValue(VersionProperty, value);
		}

		public string LicenseType                   
		{
		    get => (string)GetValue(LicenseTypeProperty); 
		    set => SetValue(LicenseTypeProperty, value);
		}

		public bool Registered                    
		{
		    get => (bool)GetValue(RegisteredProperty); 
		    set => SetValue(RegisteredProperty, value);
		}

		public string UserName                     
		{
		    get => (string)GetValue(UserNameProperty); 
		    set => SetValue(UserNameProperty, value); 
		}

		public string Email                        
		{
		    get => (string)GetValue(EmailProperty); 
		    set => SetValue(EmailProperty, value); 
		}


		public IObservableCommand<object> CloseCommand { get; }


		public InfoDialogViewModel()
		{
			// The command is created once so that Start can build its close results from it.
			CloseCommand = new SubjectCommand<object>();
		}


		public IObservable<Result> Start(VersionPlatform version, IObservable<LightLicense> observeLicense, IObservable<string> observeLocName)
		{
			Version = version.Version.ToString(3);

			// Each license item updates all four license-related properties, and errors are passed
			// to the logger.
			var observeLic = observeLicense.DoSafe(lic =>
			{
				Registered = lic.Logged;
				// The license key is looked up as an application resource to get display text. A
				// missing resource leaves LicenseType null.
				LicenseType = Application.Current.TryFindResource(lic.Key)?.ToString();
				Email = lic.Email;
				UserName = lic.UserName;
			},
			it => LoggerEx.Log(it));

			return Result.Merge
			(
				observeLocName
					.DoSafe(n => LocationName = n, e => LoggerEx.Log(e))
					.Select(_ => Result.SkipReturn()),

				observeLic.Select(_ => Result.SkipReturn()),

				CloseCommand.Select(_ => Result.ReturnWithClose(Unit.Default))
			);
		}
	}
}
