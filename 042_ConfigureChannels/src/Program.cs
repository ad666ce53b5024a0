/*
 * Console menu that stops a service and its channels through BatchTool.Tool, then lets the user
 * back up, restore or change channel settings as many times as they like, and finally restarts the
 * service. Run drives everything: it stops the service first, then loops over a numbered menu and
 * hands each choice to one static helper. Each helper reads console input until it falls in its
 * allowed range, then makes one call on the shared tool instance. The service is restarted only if
 * the stop call reported that it had stopped it.
 */
using System;
using System.Linq;
using UtilsCommon;

namespace ConfigureChannels
{
	internal class Program
	{
		/// <summary>
		/// Used both when listing backups and when echoing the selected one.
		/// </summary>
		private const string LongFormat = "yyyy MMMM dd  HH:mm:ss";

		static void Main(string[] args)
		{
			// Blocks the console thread until the async work, including the service restart, has
			// finished.
			Run().Wait();
			Console.WriteLine("Done press any key");
			Console.ReadKey();
		}

		private static async System.Threading.Tasks.Task Run()
		{
			// The tool writes its progress messages straight to the console through this callback.
			var tool = new BatchTool.Tool(txt => Console.WriteLine(txt));

			// Kept so that a service that was already stopped before the tool ran is not started
			// at the end.
			var stoppedService = await tool.StopServiceAndChannels();

			Console.WriteLine("Ready.");

			Console.WriteLine();
			Console.WriteLine("Select settings:");

			var line = 0;
			var @continue = 1;

			try
			{
				do
				{
					do
					{
						Console.WriteLine();

						Console.WriteLine(
							"Enter:" + Environment.NewLine +
							"1- Backup configs" + Environment.NewLine +
							"2- Restore configs" + Environment.NewLine + Environment.NewLine +
							"3- Enable/Disable channels" + Environment.NewLine +
							"4- Video processing management" + Environment.NewLine +
							"5- Analytics processing management" + Environment.NewLine +
							"6- Hardware decoding management" + Environment.NewLine +
							"7- No signal timeout management" + Environment.NewLine +
							Environment.NewLine +
							"8- Current state");

						// Non-numeric input leaves line at 0.
						int.TryParse(Console.ReadLine(), out line);

					} while (line < 0 && line > 5);

					// Any value not matched here falls to the current-state report, including 8, 0
					// from unparsed input, and out-of-range numbers.
					switch (line)
					{
						case 1:
							Console.WriteLine();
							BackupConfigs(tool);
							break;
						case 2:
							Console.WriteLine();
							RestoreConfigs(tool);
							break;
						case 3:
							Console.WriteLine();
							SetDisable(tool);
							break;
						case 4:
							Console.WriteLine();
							VideoProcessing(tool);
							break;
						case 5:
							Console.WriteLine();
							AnalyticsProcessing(tool);
							break;
						case 6:
							Console.WriteLine();
							SetUseHardware(tool);
							break;
						case 7:
							Console.WriteLine();
							SetNoSignalTimeout(tool);
							break;
						default:
							Console.WriteLine();
							ShowState(tool);
							break;
					}

					Console.WriteLine();
					Console.WriteLine("Continue ? 1-yes 2-no");
					// Anything other than exactly 1 ends the loop, including unparsed input.
					int.TryParse(Console.ReadLine(), out @continue);

				} while (@continue == 1);
			}
			catch (Exception e)
			{
				// An exception from any option ends the menu loop, but the restart below still
				// runs.
				Console.WriteLine(e.Message);
			}


			if (stoppedService)
			{
				await tool.StartServiceAndChannels();
			}
		}

		private static void BackupConfigs(BatchTool.Tool tool)
		{
			Console.WriteLine("Start backup ..");
			tool.Backup();
		}

		private static void RestoreConfigs(BatchTool.Tool tool)
		{
			Console.WriteLine("Start restore ..");

			var allbackups = tool.GetBackups();
			Console.WriteLine("Backups: ");
			Console.WriteLine();
			// The numbers printed here are the ones the user must type below; the list is printed
			// before the empty check, so nothing is listed when there are no backups.
			allbackups.ForEach(b =>
			{
				var time = b.Backup.BackupTime;
				// Stored times are converted to local time for display only.
				time = time.ToLocalTime();
				var tstr = time.ToString(LongFormat);

				Console.WriteLine($"[ {b.Number} ]  date:{tstr} channels: {b.Backup.CoreBuckup.ChannelBackups.Length}");
			}, e => Console.WriteLine(e));

			if (!allbackups.Any())
			{
				Console.WriteLine("No backups.");
				return;
			}

			BatchTool.BackupInfo info = null;
			do
			{
				Console.WriteLine();
				Console.WriteLine("Select backup num: ");
				var sel = Console.ReadLine();
				// Null means the input stream has ended, so the restore is abandoned instead of
				// looping forever.
				if (sel == null)
				{
					return;
				}
				if (int.TryParse(sel, out int selection))
				{
					// Keeps asking until the number matches a listed backup.
					info = (allbackups.FirstOrDefault(i => i.Number == selection))?.Backup;
				}
			}
			while (info == null);

			Console.WriteLine("Selected backup: " + info.BackupTime.ToString(LongFormat));

			tool.Restore(info);

			Console.WriteLine("Done.");
			Console.WriteLine();
		}

		private static void SetDisable(BatchTool.Tool tool)
		{
			Console.WriteLine("Start playback settings..");

			int selection = 0;
			do
			{
				Console.WriteLine("Enter: ");
				Console.WriteLine(
					"1- enable" + Environment.NewLine +
					"2- disable");

				var input = Console.ReadLine();
				if (input == null)
				{
					return;
				}
				int.TryParse(input, out selection);


			} while (selection < 1 || selection > 2);

			// Option 2 passes true, so the flag means disabled; option 1 passes false.
			tool.SetChannelsState(selection == 2);
		}

		private static void SetNoSignalTimeout(BatchTool.Tool tool)
		{
			Console.WriteLine("Start no signal timeout settings..");

			int selection = 0;
			do
			{
				Console.WriteLine("Enter number from 3 (min) to 15(max) 5 is default: ");

				// Values outside 3 to 15 prompt again; for example 20 is rejected, while 7 is
				// passed through as the timeout.
				int.TryParse(Console.ReadLine(), out selection);


			} while (selection < 3 || selection > 15);

			tool.SetNoSignalTimeout(selection);
		}

		private static void SetUseHardware(BatchTool.Tool tool)
		{
			Console.WriteLine("Start hardware decoding settings..");

			int selection = 0;
			do
			{
				Console.WriteLine("Enter: ");
				Console.WriteLine(
					"1- on" + Environment.NewLine +
					"2- off");

				var input = Console.ReadLine();
				if (input == null)
				{
					return;
				}
				int.TryParse(input, out selection);


			} while (selection < 1 || selection > 2);

			// Option 1 passes true to turn hardware decoding on; option 2 passes false.
			tool.EnableHardwareDecode(selection == 1);
		}

		private static void VideoProcessing(BatchTool.Tool tool)
		{
			Console.WriteLine("Start Video processing settingd..");

			int selection = 0;
			do
			{
				Console.WriteLine("Select video frames to skip:");
				Console.WriteLine("0- default" + Environment.NewLine +
					"1- half frames" + Environment.NewLine +
					"2- third of frames");
				// Unparsed input gives 0, which is accepted as the default setting; 1 and 2 are
				// passed on unchanged as the skip mode.
				int.TryParse(Console.ReadLine(), out selection);
			} while (selection < 0 || selection > 2);

			tool.SetVideoFramesToSkip(selection);
		}

		private static void AnalyticsProcessing(BatchTool.Tool tool)
		{
			Console.WriteLine("Start Analytics processing settings..");

			int selection = 0;
			do
			{
				Console.WriteLine("Select frames to skip in analytics processing:");
				Console.WriteLine("0-default" + Environment.NewLine +
								  "1- half frames" + Environment.NewLine +
								  "2- third of frames");
				// Same 0 to 2 mapping as the video option, but applied to analytics frames.
				int.TryParse(Console.ReadLine(), out selection);
			} while (selection < 0 || selection > 2);

			tool.SetAnalyticsFramesToSkip(selection);
		}

		private static void ShowState(BatchTool.Tool tool)
		{
			Console.WriteLine("Start current state output..");

			// Entries flagged IsError print only their Id followed by ERROR; every other entry
			// prints one line with each setting and its name.
			var outputStates = tool.GetCurrentState().Select(i => !i.IsError ?
																$"Enabled: {!i.Disabled}" +
																$"    Hardware: {i.UseHardware}" +
																$"    No signal timeout: {i.NoSignalTimeout}" +
																$"   Video frames skip: {i.SkipVideoFrames}" +
																$"    Analytics processing skip: {i.SkipAnalyticsFranes}" +
																$"    Name: {i.Name} " :
																i.Id + "  ERROR");

			Console.WriteLine(string.Join(Environment.NewLine, outputStates));
		}



	}
}
