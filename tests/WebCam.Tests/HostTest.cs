using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WebCamHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebCamTests
{
	/// <summary>
	/// Each test drives a WebCam through the example host, in a folder of its own.
	/// </summary>
	public abstract class HostTest : IDisposable
	{
		protected readonly Host host;
		protected readonly string dir = Path.Combine(Path.GetTempPath(), "webcamtest-" + Guid.NewGuid().ToString("N"));
		private readonly string oldDir = Environment.CurrentDirectory;

		protected HostTest()
		{
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
			host = new Host();
		}

		public void Dispose()
		{
			host.Close();
			Environment.CurrentDirectory = oldDir;
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Runs the host commands and returns what they printed.
		/// </summary>
		protected string Run(params string[] lines)
		{
			StringWriter output = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(output);
			try
			{
				foreach (string line in lines)
					host.Run(line);
			}
			finally
			{
				Console.SetOut(old);
			}
			return output.ToString();
		}

		/// <summary>
		/// Once a form that matches shows, answers it as a user would.
		/// </summary>
		protected static void Answer(Func<Form, bool> match, Action<Form> answer)
		{
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
				if (form == null)
					return;
				timer.Dispose();
				answer(form);
			};
			timer.Start();
		}

		/// <summary>
		/// The 32-bit number at offset from the start of the first chunk with this ID.
		/// </summary>
		protected static uint Field(byte[] riff, string id, int offset)
		{
			int at = Find(riff, id);
			Assert.True(at >= 0, id + " chunk");
			return BitConverter.ToUInt32(riff, at + offset);
		}

		protected static int Find(byte[] data, string text)
		{
			byte[] t = Encoding.ASCII.GetBytes(text);
			for (int i = 0; i + t.Length <= data.Length; i++)
			{
				int k = 0;
				while (k < t.Length && data[i + k] == t[k])
					k++;
				if (k == t.Length)
					return i;
			}
			return -1;
		}
	}
}
