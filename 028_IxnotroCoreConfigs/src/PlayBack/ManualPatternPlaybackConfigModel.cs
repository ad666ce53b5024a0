/*
 * Immutable playback settings for a stream described by PatternData, built on the shared
 * PlaybackConfigModel fields: credentials, reduced resolution, no-signal timeout, frames to skip
 * and the disabled flag. Every Set method returns a new instance with one value replaced and the
 * rest copied, so callers must use the returned object. Equality checks the base fields, the
 * stream fields and each PatternData field one by one, rather than PatternData as a whole.
 * IsEquals, ==, != and Equals(object) all lead to the same private static comparison.
 */
using System;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using JetBrains.Annotations;

namespace Ixnotro.Core.Configs.PlayBack
{
	public class ManualPatternPlaybackConfigModel:PlaybackConfigModel
	{
		[NotNull]
		public PatternData PatternData { get; }
		
		public StreamTypes StreamType { get; }
		public StreamFormates StreamFormat { get; }
		public bool IsHardWare { get; }

		/// <summary>
		/// Parameter order differs from the base constructor: pattern data comes first, then
		/// credential and resolution, then the stream fields, and last the timeout, skip count and
		/// disabled flag that are passed to the base.
		/// </summary>
		public ManualPatternPlaybackConfigModel(
			PatternData patternData,
			Credentials credential,
			Resolutions reducedResolution,
			StreamTypes streamType,
			StreamFormates streamFormat,
			bool isHardWare,
			int noSignalTimeout,
			int framesToSkip,
			bool disabled) : base(credential, reducedResolution, noSignalTimeout, framesToSkip, disabled)
		{
			PatternData = patternData;
			
			
			StreamType = streamType;
			StreamFormat = streamFormat;
			IsHardWare = isHardWare;
		}

		/// <summary>
		/// A null model or one of any other PlaybackConfigModel subtype is never equal to this one.
		/// </summary>
		public override bool IsEquals(PlaybackConfigModel c)
		{
			return (c is ManualPatternPlaybackConfigModel m) ? (this == m) : false;
		}

		public static bool operator ==(ManualPatternPlaybackConfigModel m1, ManualPatternPlaybackConfigModel m2) => Equals(m1, m2);

		public static bool operator !=(ManualPatternPlaybackConfigModel m1, ManualPatternPlaybackConfigModel m2) => !Equals(m1, m2);

		public override bool Equals(object obj) => obj is ManualPatternPlaybackConfigModel && Equals(this, (ManualPatternPlaybackConfigModel) obj);

		/// <summary>
		/// FramesToSkip is compared in Equals but not hashed here, so models that differ only in it
		/// share a hash code.
		/// </summary>
		public override int GetHashCode() => Tuple.Create(Tuple.Create(PatternData.GetHashCode(), Credential, StreamType, StreamFormat, IsHardWare, ReducedResolution, NoSignalTimeout), Disabled)
		                                          .GetHashCode();

		/// <summary>
		/// Null and identical references are settled first, so the field reads below never see a
		/// null model. PatternData is dereferenced without a check, so it must be non-null.
		/// </summary>
		private static bool Equals(ManualPatternPlaybackConfigModel m1, ManualPatternPlaybackConfigModel m2)
		{
			if (ReferenceEquals(m1, m2))
				return true;

			if (ReferenceEquals(m1, null))
				return false;

			if (ReferenceEquals(m2, null))
				return false;

			return m1.ReducedResolution == m2.ReducedResolution &&
			       m1.NoSignalTimeout == m2.NoSignalTimeout && m1.Credential == m2.Credential &&
			       m1.StreamType == m2.StreamType && m1.StreamFormat == m2.StreamFormat &&
			       m1.IsHardWare == m2.IsHardWare && m1.PatternData.Channel == m2.PatternData.Channel &&
			       m1.PatternData.Height==m2.PatternData.Height && m1.PatternData.Width==m2.PatternData.Width
			       && m1.PatternData.IpAddr==m2.PatternData.IpAddr && m1.PatternData.Prefix==m2.PatternData.Prefix
			       && m1.PatternData.Port==m2.PatternData.Port && m1.PatternData.Uri==m2.PatternData.Uri &&
			       m1.FramesToSkip == m2.FramesToSkip && m1.Disabled == m2.Disabled;
		}

		/// <summary>
		/// Returns IsHardWare without changing anything.
		/// </summary>
		public override bool GetSetIsHardWare() { return IsHardWare; }
		/// <summary>
		/// Each setter below calls the constructor with the same argument order and swaps in only
		/// the one argument it names.
		/// </summary>
		public override PlaybackConfigModel SetNoSignalTimeout(int nosignalTimeout) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, nosignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetDisabled(bool disabled) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, disabled); }
		public override PlaybackConfigModel SetFramesToSkip(int framesToSkip) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, framesToSkip, Disabled); }
		public override PlaybackConfigModel SetHostAddress(Uri oldUri, Uri newUri)
		{
			var host=newUri.ToString();
			return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
		}

		public override PlaybackConfigModel SetResolution(Resolutions resolution) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, resolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetStreamType(StreamTypes streamType) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, streamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetStreamFormates(StreamFormates streamFormat) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, StreamType, streamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetIsHardWare(bool isHardWare) { return new ManualPatternPlaybackConfigModel(PatternData, Credential, ReducedResolution, StreamType, StreamFormat, isHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetCredentials(Credentials credential) { return new ManualPatternPlaybackConfigModel(PatternData, credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
	}
}
