/*
 * Deletes a channel's storage config folder and, optionally, its snapshot and recording folders,
 * reporting progress as notification models whose id joins a fixed prefix with the channel id.
 * After a one-second delay, files are deleted in parallel in batches of 50, with one progress
 * model per batch. The top folders are deleted once the sequence ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Storage.Configs;
using Loggers;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;


namespace Ixnotro.Storage.FileStorage
{
	internal class MediaRemover
	{
		/// <summary>
		/// This is the same id that every progress model carries.
		/// </summary>
		public Id<NotifyModel> FullId => new Id<NotifyModel>(NotificationId + _id);
		const string NotificationId = "F5A363B7-FBEE-415C-B4EF-54D89005255C";
		public MediaRemover(Id<ICoreChannelConfigModel> id, string snapPath, string recPath)
		{
			_id = id;
			_snapPath = snapPath;
			_recPath = recPath;
		}

		/// <summary>
		/// The channel's storage config always goes; its media folders only when asked.
		/// </summary>
		public IObservable<RemoveDataNotifyModel> RemoveChannelData(bool removeMedia)
			=> Remove(removeMedia ? new[] { _snapPath, _recPath } : new string[0]);

		private void RemoveConfigs()
		{
			var path = ChannelStorageConfigManager.Directory(_id.ToString());

			if (Directory.Exists(path))
			{
				new DirectoryInfo(path).DeleteAll(e => e.Log());
			}
		}

		private IObservable<RemoveDataNotifyModel> Remove(string[] paths)
		{
			// Lists the files and subfolders of every path recursively; with no paths the list is
			// empty.
			var filesList = paths?.Select(p => Directory.GetFileSystemEntries(p, "*", SearchOption.AllDirectories), e => e.Log()).SelectMany(i => i)
						 .ToArray();
			var filesCount = filesList.Length;

			if (filesCount == 0)
			{
				// Nothing to delete reports completion at once as 1 of 1, avoiding a zero total;
				// the channel's storage config and its empty folders still go.
				RemoveConfigs();
				return
						Observable.Return(
							new RemoveDataNotifyModel(
								new Id<NotifyModel>(NotificationId + _id), 1, 1))
						.DoSafe(i =>
						{
							foreach (var path in paths.Where(Directory.Exists))
							{
								Directory.Delete(path);
							}
						}, e => e.Log());
			}

			// This is the batch size, and it also sets the progress step.
			var buff = 50;

			// The config folder goes before any file, once the delay has passed and only when the
			// stream is subscribed.
			var action = Observable.Return(filesList).Delay(TimeSpan.FromSeconds(1))
				.DoSafe(i =>
				{
					RemoveConfigs();
				}, e => e.Log()
				).SelectMany(i =>
				i.Buffer(buff).Select(fl =>
					fl.Select(f => new FileInfo(f), e => e.Log()).ToArray()))
				.Select((fis, c) =>
				{
					// A file that fails to delete is logged and skipped, and the rest of the batch
					// continues.
					fis.AsParallel().ForAll(fi =>
					{
						try
						{
							fi.Delete();
						}
						catch (Exception e)
						{
							e.LogDebug1();
						}
					});

					// With 120 files, batches 0, 1 and 2 report 50, 100 and min(150, 120) = 120.
					var toRemCount = Math.Min((c + 1) * buff, filesCount);

					return
						new RemoveDataNotifyModel(
							new Id<NotifyModel>(NotificationId + _id), filesCount, toRemCount);
				}, e => e.Log()
				).FinallySafe(
					() =>
					{
						// This runs when the sequence terminates, after the batches have emptied
						// the folders.
						foreach (var path in paths)
						{
							Directory.Delete(path);
						}
					}, e => e.Log());

			return action;
		}

		private readonly Id<ICoreChannelConfigModel> _id;
		private readonly string _snapPath;
		private readonly string _recPath;
	}
}
