/*
 * These tests run Form1 against a fresh temporary folder and read back the lock file it writes
 * there. FormInFolder points the form's private path fields at that folder by reflection.
 * LockFileEntries deserializes the file as an ArrayList whose entries are themselves ArrayLists.
 * Soon queues a timer callback on the UI thread, so a test can inspect or close windows while a
 * call is blocking in a message loop.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

namespace ResourceRebuild.Tests
{
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder.
		/// </summary>
		private string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public Form1Tests()
		{
			Directory.CreateDirectory(m_folder);
		}

		public void Dispose()
		{
			// The recursive delete also removes the files that tests and the form wrote.
			Directory.Delete(m_folder, true);
		}

		// Application.StartupPath is the test host's folder, so the form works in m_folder instead.
		private Form1 FormInFolder()
		{
			Form1 form = new Form1();
			SetField(form, "m_workPath", m_folder);
			SetField(form, "m_ResourceFilesPath", Path.Combine(m_folder, "ResourceFile.drs"));
			SetField(form, "m_resourceFile", Path.Combine(m_folder, "ResourceFile.drs"));
			return form;
		}

		private static void SetField(Form1 form, string name, string value)
		{
			typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
		}

		private ArrayList LockFileEntries()
		{
			using (Stream stream = File.OpenRead(Path.Combine(m_folder, "ResourceFile.drs")))
			{
				return (ArrayList)new BinaryFormatter().Deserialize(stream);
			}
		}

		// Runs the action once from the message loop of the current thread, which a form or message box blocks in.
		private static void Soon(Action action)
		{
			Timer timer = new Timer();
			// The 200 ms delay gives the blocking call time to enter its message loop before the
			// callback runs.
			timer.Interval = 200;
			timer.Tick += delegate
			{
				timer.Stop();
				action();
			};
			timer.Start();
		}

		[Fact]
		public void StartOpensForm1WithButton1()
		{
			Form shown = null;
			Control button = null;
			Soon(delegate
			{
				shown = Application.OpenForms[0];
				button = shown.Controls["button1"];
				shown.Close();
			});
			// Main returns only after the Soon callback closes the form, so the asserts see the
			// captured values.
			typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Assert.Equal("Form1", shown.Text);
			Assert.Equal("button1", button.Text);
		}

		[Fact]
		public void Button1RebuildsLockFileFromDwgDbfAndXmlFiles()
		{
			foreach (string name in new string[] { "a.dwg", "b.DBF", "c.xml", "d.txt" })
			{
				File.WriteAllText(Path.Combine(m_folder, name), "");
			}
			// This text cannot be deserialized, so a readable lock file afterwards shows that
			// button1 replaced it.
			File.WriteAllText(Path.Combine(m_folder, "ResourceFile.drs"), "old content");
			Form1 form = FormInFolder();
			form.Show();
			int messages = 0;
			Soon(delegate
			{
				// ToList takes a snapshot because closing a form changes OpenForms, and exactly
				// one other window is expected.
				foreach (Form other in Application.OpenForms.Cast<Form>().Where(open => open != form).ToList())
				{
					messages++;
					other.Close();
				}
			});
			((Button)form.Controls["button1"]).PerformClick();
			form.Close();
			Assert.Equal(1, messages);
			ArrayList entries = LockFileEntries();
			// d.txt is left out, and b.DBF shows that the extension match ignores case.
			Assert.Equal(new string[] { "a.dwg", "b.DBF", "c.xml" }, entries.Cast<ArrayList>().Select(entry => (string)entry[0]).OrderBy(name => name));
			foreach (ArrayList entry in entries)
			{
				Assert.Equal("", entry[1]);
				Assert.IsType<DateTime>(entry[2]);
				Assert.Equal(false, entry[3]);
			}
		}

		[Fact]
		public void AddResourceKeepsEarlierEntriesFromANewLockFile()
		{
			DateTime first = new DateTime(2026, 1, 2, 3, 4, 5);
			DateTime second = new DateTime(2026, 6, 7, 8, 9, 10);
			// Two separate form instances show that the second call reads the file the first wrote
			// and appends to it.
			FormInFolder().AddResource("ann", "x.dwg", first, true);
			FormInFolder().AddResource("bob", "y.dbf", second, false);
			ArrayList entries = LockFileEntries();
			Assert.Equal(2, entries.Count);
			Assert.Equal(new object[] { "x.dwg", "ann", first, true }, ((ArrayList)entries[0]).ToArray());
			Assert.Equal(new object[] { "y.dbf", "bob", second, false }, ((ArrayList)entries[1]).ToArray());
		}
	}
}
