/*
 * Abstract read-only view of a license's key, flags, user details and identifier, plus two static
 * helpers that join a guid and an id with an underscore and split them apart again.
 */
using System.Linq;

namespace ValvoNia.Interfaces.Types
{
	/// <MetaDataID>{f00dfbff-a338-4fc5-838f-1cbec4eed61a}</MetaDataID>
	public abstract class LicenseState
	{
		/// <MetaDataID>{197269b9-9228-4f7a-9c4d-342d50ee91ca}</MetaDataID>
		public abstract string Key { get; }

		/// <MetaDataID>{8c5518b5-d0e8-4580-8dd1-d1a118667e18}</MetaDataID>
		public abstract bool IsLight { get; }

		/// <MetaDataID>{6f11788e-6e50-4953-97b2-a7b3d4ae3cf8}</MetaDataID>
		public abstract bool Logged { get; }

		/// <MetaDataID>{6f56de16-6aec-4975-ae88-4088f27cefa5}</MetaDataID>
		public abstract bool Valid { get; }

		public abstract bool Hide { get; }

		/// <MetaDataID>{e65deec6-5b9b-412d-bf4b-d9bb12badfc8}</MetaDataID>
		public abstract string UserName { get; }

		/// <MetaDataID>{c48f824c-54f3-4636-9805-8ea12871b5b7}</MetaDataID>
		public abstract string Email { get; }

		/// <MetaDataID>{eefc168c-f021-4896-9df1-9762949cc0fb}</MetaDataID>
		public abstract string Id { get; }

		/// <MetaDataID>{0f8e35c2-c423-4e28-a097-aed38a4e264c}</MetaDataID>
		public static string UpdateId(string guid, string id)
		{
			// For example, guid "abc" and id "7" give "abc_7".
			return guid + "_" + id;
		}

		/// <MetaDataID>{ef76e847-b4a8-4dd4-9ad1-3b873d90ca1b}</MetaDataID>
		public static string RestoreId(string id)
		{
			// Keeps only the text before the first underscore, so "abc_7" gives "abc"; an id with
			// no underscore comes back unchanged.
			return id.Split('_').FirstOrDefault() ?? id;
		}
	}
}
