/*
 * Immutable playback settings for a stream reached through a single URI, adding stream type,
 * format and a hardware flag to the base PlaybackConfigModel fields. Setters return fresh copies
 * with one value changed, so the original is never altered. Equality covers every field, including
 * FramesToSkip and Disabled. IsEquals, ==, != and Equals(object) all end in the same private
 * static comparison.
 */
using System;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using JetBrains.Annotations;

namespace Ixnotro.Core.Configs.PlayBack
{
	public class ManualPlaybackConfigModel : PlaybackConfigModel
	{
		[NotNull]
		public string StreamUri { get; }

		public StreamTypes StreamType { get; }
		public StreamFormates StreamFormat { get; }
		public bool IsHardWare { get; }
		
		/// <summary>
		/// streamUri is stored as given, so the NotNull mark on StreamUri is not enforced here.
		/// </summary>
		public ManualPlaybackConfigModel(
			string streamUri,
			Credentials credential,
			Resolutions reducedResolution,
			StreamTypes streamType,
			StreamFormates streamFormat,
			bool isHardWare,
			int noSignalTimeout,
			int framesToSkip,
			bool disabled) : base(credential, reducedResolution, noSignalTimeout, framesToSkip, disabled)
		{
			StreamUri = streamUri;
			
			
			StreamType = streamType;
			StreamFormat = streamFormat;
			IsHardWare = isHardWare;
		}

		/// <summary>
		/// Returns false for null or for another subtype, so a pattern model never equals a URI
		/// model even when their shared fields match.
		/// </summary>
		public override bool IsEquals(PlaybackConfigModel c)
		{
			return (c is ManualPlaybackConfigModel m) ? (this == m) : false;
		}

		public static bool operator ==(ManualPlaybackConfigModel m1, ManualPlaybackConfigModel m2) => Equals(m1, m2);

		public static bool operator !=(ManualPlaybackConfigModel m1, ManualPlaybackConfigModel m2) => !Equals(m1, m2);

		public override bool Equals(object obj) => obj is ManualPlaybackConfigModel && Equals(this, (ManualPlaybackConfigModel) obj);

		/// <summary>
		/// Hashes the same fields that Equals compares. Tuple.Create takes at most eight arguments,
		/// so the ninth field, Disabled, is paired with the inner tuple.
		/// </summary>
		public override int GetHashCode() => Tuple.Create(Tuple.Create(StreamUri, Credential, StreamType, StreamFormat, IsHardWare, ReducedResolution, NoSignalTimeout, FramesToSkip), Disabled)
		                                          .GetHashCode();

		/// <summary>
		/// Identity and nulls are resolved before any field is read. StreamUri is compared with
		/// string ==, which is ordinal and case-sensitive.
		/// </summary>
		private static bool Equals(ManualPlaybackConfigModel m1, ManualPlaybackConfigModel m2)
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
			       m1.IsHardWare == m2.IsHardWare && m1.StreamUri == m2.StreamUri &&
			        m1.FramesToSkip == m2.FramesToSkip && m1.Disabled==m2.Disabled;
		}

		/// <summary>
		/// Returns IsHardWare without changing anything.
		/// </summary>
		public override bool GetSetIsHardWare() { return IsHardWare; }
		/// <summary>
		/// Each setter rebuilds the model through the constructor and keeps every other value.
		/// </summary>
		public override PlaybackConfigModel SetNoSignalTimeout(int nosignalTimeout) { return new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, nosignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetDisabled(bool disabled) { return new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, disabled); }
		public override PlaybackConfigModel SetFramesToSkip(int framesToSkip) { return new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, framesToSkip, Disabled); }
		/// <summary>
		/// The whole StreamUri is replaced with newUri.ToString(). oldUri is not read, so nothing
		/// checks that the current URI matched it.
		/// </summary>
		public override PlaybackConfigModel SetHostAddress(Uri oldUri, Uri newUri) { return new ManualPlaybackConfigModel(newUri.ToString(), Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetResolution(Resolutions resolution) { return new ManualPlaybackConfigModel(StreamUri, Credential, resolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetStreamType(StreamTypes streamType) { return new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, streamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetStreamFormates(StreamFormates streamFormat) { return new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, streamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetIsHardWare(bool isHardWare) { return new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, isHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
		public override PlaybackConfigModel SetCredentials(Credentials credential) { return new ManualPlaybackConfigModel(StreamUri, credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled); }
	}
}
