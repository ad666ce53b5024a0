/*
 * Holds a UI channel's state twice: as a mutable XML-serializable record with the core channel id
 * as a plain string, and as an immutable model holding a typed Id. The Convert extension methods
 * map between the two in both directions. The model compares by value over its four fields, and
 * its hash uses the same fields so equal models hash alike.
 */
using UtilsCommon;
using Ixnotro.Common.Types;
using System;
using System.Xml.Serialization;

namespace DravoDor.Configs
{
	[XmlRoot("UiChannel")]
	public class UiChannelConfig
	{
		public string CoreChannelId { get; set; }
		
		public DateTime CreatedTime { get; set; }

		public double PositionX { get; set; }

		public double PositionY { get; set; }
	}

	public class UiChannelConfigModel : IEquatable<UiChannelConfigModel>
	{
		public Id<ICoreChannelConfigModel> CoreChannelId { get; }

		public DateTime CreatedTime { get; }

		public double PositionX { get; }

		public double PositionY { get; }


		public UiChannelConfigModel(Id<ICoreChannelConfigModel> coreChanId, DateTime time, double posx, double posy)
		{
			CoreChannelId = coreChanId;
			CreatedTime = time;
			PositionX = posx;
			PositionY = posy;
		}


		public static bool operator ==(UiChannelConfigModel m1, UiChannelConfigModel m2) => Equals(m1, m2);

		public static bool operator !=(UiChannelConfigModel m1, UiChannelConfigModel m2) => !Equals(m1, m2);

		public bool Equals(UiChannelConfigModel other) => Equals(this, other);

		public override bool Equals(object? obj) => (obj is UiChannelConfigModel m) && Equals(this, m);

		public override int GetHashCode() => Tuple.Create(CreatedTime, PositionX, PositionY, CoreChannelId).GetHashCode();

		static bool Equals(UiChannelConfigModel m1, UiChannelConfigModel m2)
		{
			// Same reference, including both null, is equal. After that check, a single null
			// operand makes the pair unequal.
			if (ReferenceEquals(m1, m2)) return true;
			if (m1 is null) return false;
			if (m2 is null) return false;
			// Doubles are compared exactly, so positions 10.0 and 10.0000001 make two models
			// unequal.
			return m1.CreatedTime == m2.CreatedTime && m1.PositionX == m2.PositionX && m1.PositionY == m2.PositionY && m1.CoreChannelId == m2.CoreChannelId;
		}
	}

	static class UiChannelConfigEx
	{
		/// <summary>
		/// Wraps the serialized string in a typed Id so the model never carries a raw string id.
		/// </summary>
		internal static UiChannelConfigModel Convert(this UiChannelConfig dev) => new UiChannelConfigModel(new Id<ICoreChannelConfigModel>(dev.CoreChannelId), dev.CreatedTime, dev.PositionX, dev.PositionY);

		/// <summary>
		/// Unwraps the typed Id back to its string Value for serialization.
		/// </summary>
		internal static UiChannelConfig Convert(this UiChannelConfigModel dev) => new UiChannelConfig { CoreChannelId = dev.CoreChannelId.Value, CreatedTime = dev.CreatedTime, PositionX = dev.PositionX, PositionY = dev.PositionY };
	}
}
