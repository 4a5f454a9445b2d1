// The host's part for one WebCam: puts it on a form and drives it by commands, one a line, from the
// file named on the command line, else from standard input, printing what comes back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using EPControl;
using TelriRio;

namespace WebCamHost
{
	/// <summary>
	/// Owns one form and the one WebCam on it, and turns each command into calls on the control's
	/// property, method and event interfaces. Actions registered by the action command are kept
	/// here so the control can fetch them back through the load handler.
	/// </summary>
	public class Host
	{
		public readonly EPForm Form = new EPForm();
		public WebCam Cam;
		/// <summary>
		/// Actions from the action command, by number; the same number again replaces the earlier
		/// action.
		/// </summary>
		private readonly Dictionary<int, clsAction> actions = new Dictionary<int, clsAction>();

		public Host()
		{
			// clsAppGlobals is static, so the run mode and the load handler hold for every WebCam
			// the host places, including one brought back by load.
			clsAppGlobals.RunMode = true;
			clsAppGlobals.OnLoadEventHandler = LoadAction;
			Form.Text = "WebCamHost";
			Place(new WebCam());
			Cam.InstanceName = "WebCam1";
			Cam.setDefault();
			Form.Show();
			Cam.Focus();
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Host host = new Host();
			// Commands come from the file named first on the command line, else from standard
			// input; Close runs once the input ends.
			TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			for (string line; (line = input.ReadLine()) != null; )
				host.Run(line);
			host.Close();
		}

		public void Close()
		{
			Cam.OnClosing();
			Form.Close();
		}

		private void Place(WebCam cam)
		{
			Cam = cam;
			Form.Controls.Add(cam);
		}

		/// <summary>
		/// Answers the load handler: an action number registered earlier gives a task holding just
		/// that action; a task request (bIsAction false) or an unknown number gives an empty task,
		/// never null.
		/// </summary>
		private clsTask LoadAction(bool bIsAction, int nID)
		{
			clsTask task = new clsTask();
			if (bIsAction && actions.ContainsKey(nID))
				task.Actions.Add(actions[nID]);
			return task;
		}

		public void Run(string line)
		{
			// A double-quoted run is one word with its quotes trimmed; anything else splits at
			// white space. Example: set Text "a b" gives set, Text and a b.
			string[] w = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
			// Blank lines and lines whose first word starts with # are skipped without an echo.
			if (w.Length == 0 || w[0].StartsWith("#"))
				return;
			Console.WriteLine("> " + line);
			try
			{
				Command(w);
			}
			catch (Exception ex)
			{
				// Members called through reflection wrap their exceptions in
				// TargetInvocationException, so the inner message is printed when there is one; a
				// failure only ends this line, and the script goes on.
				Console.WriteLine("error: " + (ex.InnerException ?? ex).Message);
			}
		}

		private void Command(string[] w)
		{
			switch (w[0])
			{
				case "list":
					List();
					break;
				case "set":
					// The words after the name are rejoined with single spaces and handed in as
					// text; falling into get then prints the value as read back.
					Cam.setProperty(PropIndex(w[1]), null, string.Join(" ", w.Skip(2)));
					goto case "get";
				case "get":
					Console.WriteLine(w[1] + " = " + Show(Cam.getProperty(PropIndex(w[1]), null)));
					break;
				case "do":
					// Runs the action at once, with the form as sender; action only stores it for
					// later.
					Cam.DO(MakeAction(w, 1), Form, new EPSTDEventArgs());
					break;
				case "action":
					actions[int.Parse(w[1])] = MakeAction(w, 2);
					break;
				case "menu":
					// The comma-separated items become a HostMenu set as the Menu property; the
					// line printed is the control's ContextMenu as it stands after that.
					Cam.setProperty(PropIndex("Menu"), null, new HostMenu(w[1].Split(',')));
					Console.WriteLine("context menu: " + string.Join(", ", Cam.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text)));
					break;
				case "save":
					using (Stream s = File.Create(w[1]))
						new BinaryFormatter().Serialize(s, Cam);
					break;
				case "load":
					using (Stream s = File.OpenRead(w[1]))
					{
						// The old control is closed and taken off the form before the loaded one
						// is placed, and OnDeserialize runs only after Place, once the loaded
						// control is on the form and held in Cam.
						WebCam loaded = (WebCam)new BinaryFormatter().Deserialize(s);
						Cam.OnClosing();
						Form.Controls.Remove(Cam);
						Place(loaded);
						loaded.OnDeserialize();
					}
					break;
				case "mode":
					// Any word but run means design mode.
					clsAppGlobals.RunMode = w[1] == "run";
					Cam.OnModeChange(clsAppGlobals.RunMode);
					Cam.OnDeserialize();
					// the designer's property grid reads every property
					for (int i = 0; !clsAppGlobals.RunMode && i < Cam.Count; i++)
						Show(((IProperties)Cam)[i]);
					Console.WriteLine("Visible " + Cam.Visible + ", Enabled " + Cam.Enabled + ", PreviewMode " + Cam.PreviewMode + ", Changed " + Cam.Changed);
					break;
				case "edit":
				{
					clsMethod m = FindMethod(w[1]);
					clsAction act = new clsAction(m);
					// Prints the dialog result and the first parameter's value, so the method
					// needs at least one parameter.
					Console.WriteLine(Cam.SetActionParameters(m, act) + ": " + Show(act.methodParams[0].getValue()));
					break;
				}
				case "call":
					Call(w);
					break;
				case "wait":
					// Pumps the message loop in 10 ms steps, so the control's timers and window
					// messages keep running while the script waits.
					for (DateTime until = DateTime.Now.AddMilliseconds(int.Parse(w[1])); DateTime.Now < until; Thread.Sleep(10))
						Application.DoEvents();
					break;
				default:
					throw new ArgumentException("unknown command " + w[0]);
			}
		}

		private void List()
		{
			Console.WriteLine(Cam.StaticTypeName + ": " + Cam.StaticDescription + " (category " + Cam.StaticCategory + ")");
			for (int i = 0; i < Cam.Count; i++)
				Console.WriteLine("property " + i + " " + Cam.GetPropertyName(i) + ": " + Cam.GetPropertyDesc(i));
			for (int i = 0; i < Cam.getEventCount(); i++)
			{
				int id = Cam.getEventByIndex(i).getBaseEvent().EventID;
				Console.WriteLine("event " + id + " " + Cam.getEventNameByID(id) + ": " + Cam.getEventDescByID(id));
			}
			for (int i = 0; i < Cam.getMethodCount(); i++)
			{
				clsMethod m = Cam.getMethod(i);
				Console.WriteLine("method " + i + " " + m.MethodName + "(" + string.Join(", ", m.ParamNames) + "): " + m.MethodDesc);
				for (int j = 0; j < m.ParamCount; j++)
					Console.WriteLine("    " + m.ParamNames[j] + ": " + m.ParamDescs[j]);
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the name; the first match wins.
		/// </summary>
		private int PropIndex(string name)
		{
			for (int i = 0; i < Cam.Count; i++)
				if (Cam.GetPropertyName(i) == name)
					return i;
			throw new ArgumentException("no property " + name);
		}

		/// <summary>
		/// A method by its number or its name.
		/// </summary>
		private clsMethod FindMethod(string name)
		{
			int n;
			// A number is taken as the method's index, not its MethodID.
			if (int.TryParse(name, out n))
				return Cam.getMethod(n);
			for (int i = 0; i < Cam.getMethodCount(); i++)
				if (Cam.getMethod(i).MethodName == name)
					return Cam.getMethod(i);
			throw new ArgumentException("no method " + name);
		}

		/// <summary>
		/// An action for the method named by w[at], with the words after it as its parameters.
		/// </summary>
		private clsAction MakeAction(string[] w, int at)
		{
			clsMethod m = FindMethod(w[at]);
			clsAction act = new clsAction(m);
			// Missing words leave a parameter at the default copied from its descriptor; extra
			// words are ignored.
			for (int j = 0; j < m.ParamCount && at + 1 + j < w.Length; j++)
				act.methodParams[j].setProperty(ToValue(m.getParameterType(j), w[at + 1 + j]));
			return act;
		}

		private object ToValue(clsPropertyDesc type, string word)
		{
			// Each comma-separated part becomes an int, with 0 for a part that is not a number:
			// "640,x" gives 640 and 0, so as a Point it becomes (640, 0).
			int[] n = word.Split(',').Select(s => int.TryParse(s, out int v) ? v : 0).ToArray();
			if (type is clsPropPointDesc)
				return new Point(n[0], n[1]);
			if (type is clsPropSizeDesc)
				return new Size(n[0], n[1]);
			if (type is clsPropActionsDesc)
				return new clsPerformerActions { ActionID = n[0] };
			if (type is clsPropPerformerPropDesc)
				return new clsPerformerProp { PropertyID = PropIndex(word) };
			if (type is clsPropEventDesc)
			{
				for (int i = 0; i < Cam.getEventCount(); i++)
				{
					int id = Cam.getEventByIndex(i).getBaseEvent().EventID;
					if (Cam.getEventNameByID(id) == word)
						return new clsEventID { EventID = id, EventOwner = new clsPerformer() };
				}
				throw new ArgumentException("no event " + word);
			}
			// Every other kind gets the word as text.
			return word;
		}

		/// <summary>
		/// A public member of WebCamWnd: a property's value, or a method's result and ref values.
		/// </summary>
		private void Call(string[] w)
		{
			// A property wins over a method of the same name; an overloaded method name makes
			// GetMethod throw AmbiguousMatchException, which Run prints as an error.
			PropertyInfo prop = typeof(WebCamWnd).GetProperty(w[1]);
			if (prop != null)
			{
				Console.WriteLine(w[1] + " = " + prop.GetValue(Cam, null));
				return;
			}
			MethodInfo method = typeof(WebCamWnd).GetMethod(w[1]);
			if (method == null)
				throw new ArgumentException("no member " + w[1]);
			ParameterInfo[] ps = method.GetParameters();
			object[] args = new object[ps.Length];
			for (int k = 0; k < ps.Length; k++)
			{
				Type t = ps[k].ParameterType.IsByRef ? ps[k].ParameterType.GetElementType() : ps[k].ParameterType;
				// By-ref parameters convert to their element type; a parameter with no word gets a
				// new instance of its type, 0 for numbers.
				args[k] = k + 2 < w.Length ? Convert.ChangeType(w[k + 2], t) : Activator.CreateInstance(t);
			}
			object result = method.Invoke(method.IsStatic ? null : Cam, args);
			// args is read after Invoke, so ref and out values show as returned: call GetVideoSize
			// prints (none) for the void result, then (320, 240).
			Console.WriteLine(w[1] + " -> " + Show(result) + (args.Length > 0 ? " (" + string.Join(", ", args) + ")" : ""));
		}

		private static string Show(object v)
		{
			if (v is string[])
				return string.Join("; ", (string[])v);
			// String arrays are joined with "; ", null shows as (none), and colors show by name.
			return v == null ? "(none)" : v is Color ? ((Color)v).Name : v.ToString();
		}
	}

	/// <summary>
	/// A menu performer of the host's, with the given items.
	/// </summary>
	public class HostMenu : IMenu
	{
		private readonly string[] items;

		public HostMenu(string[] menuItems)
		{
			items = menuItems;
		}

		public ContextMenu CreateMenus(MenuType type)
		{
			// Each call builds a new ContextMenu from the same items; the menu type is ignored.
			return new ContextMenu(items.Select(s => new MenuItem(s)).ToArray());
		}
	}
}
