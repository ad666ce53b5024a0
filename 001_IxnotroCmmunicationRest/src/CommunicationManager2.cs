/*
 * Restarts a per-license location run whenever the observed license changes by key or email. Run
 * builds one LocationManager and keeps at most one active run in a serial holder, both owned by
 * the returned composite.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Cmmunication.Rest.Location;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Communication.Services;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using ValvoNia.Interfaces.Types;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest
{
	public class CommunicationManager2 : ICommunicationManager
	{
		private readonly IServiceLorvetiaEngine _engine;
		private readonly IStorageServiceProvider _storage;
		private readonly IServiceNotificationService _notificationService;

		public CommunicationManager2(IServiceLorvetiaEngine engine, IStorageServiceProvider storage, IServiceNotificationService notificationService)
		{
			_engine = engine;
			_storage = storage;
			_notificationService = notificationService;
		}

		public IDisposable Run(VersionPlatform version, string baseUri,
			IObservable<LightLicense> observeLicense)
		{

			var disposables = new CompositeTrack();

			var pdisp = disposables.AddNew<SerialTrack>(new SerialTrack());

			var locMngr = new LocationManager(version, Environment.MachineName, baseUri, _engine, _notificationService, _storage);

			// StartWith prepends a single null, so zipping with the same stream pairs each license
			// with its predecessor: the first license L1 yields (null, L1) and the second, L2,
			// yields (L1, L2).
			observeLicense
				.StartWith(new LightLicense[1])
				.Zip(observeLicense, (prev, cur) => new {prev, cur})
				.Where(i => !SameLicenses(i.prev, i.cur))
				.Subscribe(lic =>
				{
					// The earlier run is cleared before a new one starts, so a license without an
					// email leaves no run active.
					pdisp.Disposable = null;
					if (lic.cur?.Email != null)
						pdisp.Disposable = locMngr.Run(lic.cur);
				}, e => LoggerEx.Log(e), disposables);

			return disposables;
		}

		/// <summary>
		/// Two nulls count as the same, a null against a non-null differs, and otherwise Key and
		/// Email must both match.
		/// </summary>
		private bool SameLicenses(LightLicense prev, LightLicense cur)
		{
			if (prev == null && cur == null)
				return true;

			if (prev == null)
				return false;

			if (cur == null)
				return false;

			return prev.Key == cur.Key && prev.Email == cur.Email;
		}
	}
}
