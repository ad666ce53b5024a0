/*
 * Declares how a license is activated, either from a server request model or from a file path,
 * with each result delivered as an observable stream of status codes, and how it is removed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Ui;
using ValvoNia.Interfaces.Types;

namespace ValvoNia.Interfaces
{
	public interface ILicenseActivatorManager
	{
		/// <MetaDataID>{78506afe-1449-43a2-97a1-8163e7c5aa6e}</MetaDataID>
		IObservable<StatusCodes> ActivateFromServer(ActivateModel model);

		/// <MetaDataID>{829bf157-6959-434c-b626-edd6c471557c}</MetaDataID>
		IObservable<StatusCodes> ActivateFromFile(string path);

		/// <MetaDataID>{fd88f14d-fbce-449c-9e1f-483d6cc24612}</MetaDataID>
		void RemoveLicense();
	}
}
