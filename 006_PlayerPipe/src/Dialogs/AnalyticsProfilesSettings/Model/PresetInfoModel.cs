/*
 * Holds a preset's name and path as read-only values fixed at construction.
 */
namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Model
{
	internal class PresetInfoModel
	{
		public string Name { get; }

		public PresetInfoModel(string name, string path)
		{
			Name = name;
			Path = path;
		}

		public string Path { get; }
	}
}
