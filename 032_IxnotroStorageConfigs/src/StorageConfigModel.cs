/*
 * Immutable set of the five storage paths with value equality: two models are equal when every
 * path matches by ordinal string comparison, and the hash covers the same five paths.
 * StorageConfigManager builds new models from old ones by copying four paths and replacing one.
 */
using System;

namespace Ixnotro.Storage.Configs
{
	public class StorageConfigModel
	{
		public string RecordingPath { get; }
		public string SnapshotPath { get; }
		public string DataBasePath { get; }
		public string HeatMapPath { get; }
		public string TrackMapPath { get; }

		/// <summary>
		/// The parameter order puts the database path last, which differs from the property
		/// declaration order.
		/// </summary>
		public StorageConfigModel(string recordingPath, string snapshotPath, string heatMapPath, string trackMapPath, string dataBasePath)
		{
			RecordingPath = recordingPath;
			SnapshotPath = snapshotPath;
			HeatMapPath = heatMapPath;
			TrackMapPath = trackMapPath;
			DataBasePath = dataBasePath;
		}

		public static bool operator == (StorageConfigModel m1, StorageConfigModel m2)
		{
			return Equals(m1, m2);
		}

		public static bool operator != (StorageConfigModel m1, StorageConfigModel m2)
		{
			return !(m1 == m2);
		}

		public override bool Equals(object obj)
		{
			// An obj that is null or not a StorageConfigModel becomes null through the as cast and
			// so compares unequal to this instance.
			return
				this == obj as StorageConfigModel;
		}

		public override int GetHashCode()
		{
			return new Tuple<string, string, string, string, string>(RecordingPath, SnapshotPath, HeatMapPath, TrackMapPath, DataBasePath).GetHashCode();
		}

		static bool Equals(StorageConfigModel m1, StorageConfigModel m2)
		{
			if(ReferenceEquals(m1, m2)) return true;
			if(ReferenceEquals(m1, null)) return false;
			if(ReferenceEquals(m2, null)) return false;
			return
				m1.RecordingPath == m2.RecordingPath
				&& m1.SnapshotPath == m2.SnapshotPath
				&& m1.HeatMapPath == m2.HeatMapPath 
				&& m1.TrackMapPath == m2.TrackMapPath 
				&& m1.DataBasePath == m2.DataBasePath;
		}
	}
}
