/*
 * Exercises startup helpers on the real files beside the test host: saved command lines, the
 * encrypted config, updater replacement, cleanup of .old files, and the update form running inside
 * AutoApplicationContext.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Renvirix.Utils;
using SpecialFolderNavigator.Core;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The files beside the test host that Paths points at; the tests of one class run one at a time.
	/// </summary>
	public class StartupFilesTests : IDisposable
	{
		/// <summary>
		/// xUnit disposes the instance after each test, so every test starts without the data
		/// folder or updater files; File.Delete ignores missing files.
		/// </summary>
		public void Dispose()
		{
			if (Directory.Exists(Paths.DataDir))
				Directory.Delete(Paths.DataDir, true);
			foreach (string path in new[] { Paths.UpdatorPath, Paths.UpdatorUpdatePath })
				File.Delete(path);
		}

		[Fact]
		public void SavedArgumentsLoadBackOnce()
		{
			GlobalVars.args = new[] { "SF:40", "two words" };
			Util.SaveCommandlines();

			// The argument with a space comes back as one item. Loading deletes the file, so a
			// second load is empty.
			Assert.Equal(new[] { "SF:40", "two words" }, Util.LoadCommandlines());
			Assert.False(File.Exists(Paths.CmdLinesListPath));
			Assert.Empty(Util.LoadCommandlines());
		}

		[Fact]
		public void BrokenArgumentsFileGivesNone()
		{
			byte[] data = CryptoUtil.Encrypt("SF:40", "other");
			Paths.CreateDataDir();
			// Encrypted under another key and cut by one byte, the file loads as no arguments and
			// is still removed.
			File.WriteAllBytes(Paths.CmdLinesListPath, data.Take(data.Length - 1).ToArray());

			Assert.Empty(Util.LoadCommandlines());
			Assert.False(File.Exists(Paths.CmdLinesListPath));
		}

		[Fact]
		public void ConfigRoundTripsAndTellsFormats()
		{
			Assert.True(Config.IsNewFormat());
			Config.LastPath = "SF:40";
			Config.Save();
			Config.LastPath = "";
			Assert.True(Config.IsNewFormat());
			Config.Load();
			Assert.Equal("SF:40", Config.LastPath);

			byte[] data = File.ReadAllBytes(Paths.ConfigPath);
			// Dropping the last byte makes Load throw.
			File.WriteAllBytes(Paths.ConfigPath, data.Take(data.Length - 1).ToArray());
			Assert.ThrowsAny<Exception>(() => Config.Load());

			File.WriteAllText(Paths.ConfigPath, "lastPath=SF:40");
			Assert.False(Config.IsNewFormat());

			File.Delete(Paths.ConfigPath);
			Config.Load();
			Assert.Equal("", Config.LastPath);
		}

		[Fact]
		public async Task UpdatorUpdateReplacesUpdator()
		{
			File.WriteAllText(Paths.UpdatorPath, "old");
			File.WriteAllText(Paths.UpdatorUpdatePath, "new");

			Assert.True(await UpdatorCheck.CheckUpdator());
			Assert.Equal("new", File.ReadAllText(Paths.UpdatorPath));
			Assert.False(File.Exists(Paths.UpdatorUpdatePath));
		}

		[Fact]
		public void CleanupRemovesOnlyOldFiles()
		{
			string old = Path.Combine(Paths.StartupDir, "updator.exe.old");
			File.WriteAllText(old, "");
			File.WriteAllText(Paths.UpdatorPath, "");

			GeneralMethods.CleanupOldFiles();
			Assert.False(File.Exists(old));
			Assert.True(File.Exists(Paths.UpdatorPath));
		}

		[Fact]
		public void FailedUpdateCheckRunsNextAndLoopEndsWithLastForm()
		{
			// The test host's config has no UpdateCheckUrl, so the check fails quietly.
			bool ran = false;
			// The loop runs on an STA thread, set before Start. The quiet check fails and next
			// opens a form, and the loop ends only if the context follows that form once
			// UpdateForm closes.
			var thread = new Thread(() => Application.Run(new AutoApplicationContext(new UpdateForm(true, () =>
			{
				ran = true;
				var next = new Form();
				// Closed from the loop after UpdateForm has closed, so the context must watch this form too.
				next.Shown += (sender, e) => next.BeginInvoke(new Action(next.Close));
				next.Show();
			}))));
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();

			// A false Join after 30 seconds means the loop never ended.
			Assert.True(thread.Join(TimeSpan.FromSeconds(30)));
			Assert.True(ran);
		}
	}
}
