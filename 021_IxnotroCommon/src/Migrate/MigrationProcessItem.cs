namespace Ixnotro.Common.Migrate
{
	/// <summary>
	/// return object from processing migrate function
	/// </summary>
	public struct MigrationProcessItem
	{
		/// <summary> processed item i/n </summary>
		public int I;
		/// <summary> from - attempt </summary>
		public int From;
		/// <summary>optional message</summary>
		public string Message;
	}
}
