/*
 * Immutable video-panel settings with value equality. The constructor keeps the custom grid at
 * least 2 columns by 1 row and replaces null channel arrays with empty ones, so DefaultPanels and
 * CustomPanels are never null. Equality compares the layout, the type, the grid size and both
 * channel arrays.
 */
using System;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace DravoDor.Configs.PanelVideoChannelsConfig
{
	public class VideoPanelConfigModel
	{
		public VideoLayoutsTypes VideoPanelsType {get;}
		public Int32 CustomColumns {get;}
		public Int32 CustomRows {get;}
		public VideoLayouts Layout {get;}
		public UiChannelConfigModel[] DefaultPanels {get;}
		public UiChannelConfigModel[] CustomPanels {get;}

		public VideoPanelConfigModel(VideoLayoutsTypes ltype, VideoLayouts layout, Int32 customColumns, Int32 customRows, UiChannelConfigModel[] panels, UiChannelConfigModel[] customPanels)
		{
			this.VideoPanelsType = ltype;
			// For example, 1 becomes 2 and 5 stays 5; rows are raised the same way to a minimum of
			// 1.
			this.CustomColumns = Math.Max(2,customColumns);
			this.CustomRows = Math.Max(1,customRows);
			this.Layout = layout;
			this.DefaultPanels = panels ?? new UiChannelConfigModel[0];
			this.CustomPanels = customPanels ?? new UiChannelConfigModel[0];
		}



		/// <summary>
		/// Both operators delegate to the private static Equals, so comparing two nulls gives true.
		/// </summary>
		public static Boolean operator ==(VideoPanelConfigModel m1, VideoPanelConfigModel m2) => Equals(m1, m2);
		public static Boolean operator !=(VideoPanelConfigModel m1, VideoPanelConfigModel m2) => !Equals(m1, m2);

		public override Boolean Equals(Object obj) => obj is VideoPanelConfigModel cm && Equals(this, cm);
		public override Int32 GetHashCode() => Tuple.Create(this.Layout, this.DefaultPanels, this.CustomPanels, this.VideoPanelsType, this.CustomRows, this.CustomColumns).GetHashCode();

		/// <summary>
		/// The shared check for ==, != and Equals(object). The same reference, including two nulls,
		/// is equal; a single null is unequal. Otherwise the scalar fields must match and both
		/// array pairs must pass ArrayEquals using each element's Equals.
		/// </summary>
		private static Boolean Equals(VideoPanelConfigModel m1, VideoPanelConfigModel m2)
		{
			if (ReferenceEquals(m1, m2)) return true;
			if (m1 is null) return false;
			if (m2 is null) return false;

			return 
				m1.Layout == m2.Layout && 
				m1.VideoPanelsType == m2.VideoPanelsType &&
				m1.CustomColumns == m2.CustomColumns &&
				m1.CustomRows == m2.CustomRows &&
				m1.DefaultPanels.ArrayEquals<UiChannelConfigModel>(m2.DefaultPanels, (s,f) => s.Equals(f)) &&
				m1.CustomPanels.ArrayEquals<UiChannelConfigModel>(m2.CustomPanels, (s,f) => s.Equals(f));
		}




	}
}
