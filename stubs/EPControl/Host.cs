// Stand-in for the visual-programming host's SDK (namespace EPControl): the host's globals, text
// tables, form, serializer and printer. The printer writes the page to <JobName>.bmp in the current
// folder. Not the host's own code.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace EPControl
{
	public delegate clsTask LoadEventHandler(bool bIsAction, int nID);

	public static class clsAppGlobals
	{
		public static bool RunMode;
		public static readonly clsUIText objUIText = new clsUIText();
		/// <summary>
		/// Set by the host: hands out the action (true) or task (false) with that number.
		/// </summary>
		public static LoadEventHandler OnLoadEventHandler;

		public static DialogResult ShowModule(Form frm, IWin32Window owner)
		{
			return frm.ShowDialog(owner);
		}

		public static DialogResult ShowModule(CommonDialog dlg, IWin32Window owner)
		{
			return dlg.ShowDialog(owner);
		}

		public static void NotifyException(object sender, Exception ex)
		{
			Console.WriteLine("error from " + sender + ": " + ex.Message);
		}
	}

	public class clsUIMessages : IUIText
	{
		internal readonly string[] texts;

		public clsUIMessages(int count, ushort catID, string typeName, int firstID, string title)
		{
			texts = new string[count];
		}

		public void SetDefault(ushort index, string text)
		{
			texts[index] = text;
		}
	}

	public class clsUIText
	{
		public string GetText(clsUIMessages table, ushort index)
		{
			return table.texts[index];
		}
	}

	public static class ep
	{
		/// <summary>
		/// The host's control categories.
		/// </summary>
		public static readonly clsUIMessages objCtrlTypes = new clsUIMessages(3, 0, "ep", 0, "Categories");

		static ep()
		{
			objCtrlTypes.SetDefault(0, "Standard");
			objCtrlTypes.SetDefault(1, "Data");
			objCtrlTypes.SetDefault(2, "Multimedia");
		}
	}

	public class EPForm : Form
	{
		/// <summary>
		/// Puts controls with a larger ZOrder in front.
		/// </summary>
		public void SetZOrders()
		{
			foreach (Control c in Controls.Cast<Control>().OrderBy(c => ZOrderOf(c)).ToList())
				c.BringToFront();
		}

		private static int ZOrderOf(Control c)
		{
			var p = c.GetType().GetProperty("ZOrder");
			return p == null ? 0 : (int)p.GetValue(c, null);
		}
	}

	public class clsPerformerSerializer
	{
		private readonly IProperties performer;

		public clsPerformerSerializer(IProperties perf)
		{
			performer = perf;
		}

		/// <summary>
		/// Writes each property's value; a reference to a live object of the host (a menu) is not
		/// saved with the performer.
		/// </summary>
		public void Save(SerializationInfo info, StreamingContext context)
		{
			for (int i = 0; i < performer.Count; i++)
			{
				object v = performer[i].objProperty.getValue();
				if (v == null || v.GetType().IsSerializable)
					info.AddValue("P" + i, v);
			}
		}

		/// <summary>
		/// Puts the values back into the descriptors; the host applies them with OnDeserialize.
		/// </summary>
		public void Load(SerializationInfo info, StreamingContext context)
		{
			foreach (SerializationEntry e in info)
				performer.GetDescObject(int.Parse(e.Name.Substring(1))).objProperty.setProperty(e.Value);
		}
	}

	public static class dibapi
	{
		/// <summary>
		/// Prints the window to the page image <jobName>.bmp: fitted to a page of 850x1100, or
		/// scaled by xScale and yScale. Returns 0, or 1 for an unknown window, 2 for an empty page.
		/// </summary>
		public static ushort DLLPrintWindow(IntPtr hWnd, ushort jobType, ushort option, ushort xScale, ushort yScale, string jobName, bool useDefault)
		{
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return 1;
			int w = c.Width, h = c.Height;
			Size page = new Size(w * xScale, h * yScale);
			Rectangle to = new Rectangle(Point.Empty, page);
			if (option == (ushort)enumPrintOption.ScaleCanvasToPage)
			{
				page = new Size(850, 1100);
				float f = Math.Min(850f / w, 1100f / h);
				to = new Rectangle(0, 0, (int)(w * f), (int)(h * f));
			}
			if (to.Width <= 0 || to.Height <= 0)
				return 2;
			using (Bitmap shot = new Bitmap(w, h))
			using (Bitmap pg = new Bitmap(page.Width, page.Height))
			using (Graphics g = Graphics.FromImage(pg))
			{
				c.DrawToBitmap(shot, new Rectangle(0, 0, w, h));
				g.Clear(Color.White);
				g.DrawImage(shot, to);
				pg.Save(Path.Combine(Environment.CurrentDirectory, jobName + ".bmp"), ImageFormat.Bmp);
			}
			return 0;
		}
	}
}
