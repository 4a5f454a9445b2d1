// Stand-in for the visual-programming host's SDK (namespace EPControl): methods, actions, tasks and
// events. An event runs its task: each action through its performer's DO. Not the host's own code.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EPControl
{
	public class EPSTDEventArgs : EventArgs
	{
	}

	public class clsMethod
	{
		public IMethods owner;
		public readonly int MethodID;
		public readonly string[] ParamNames, ParamDescs;
		private readonly clsPropertyDesc[] paramTypes;

		public clsMethod(string name, string desc, int id, int paramCount)
		{
			SetDescription(name, desc);
			MethodID = id;
			ParamNames = new string[paramCount];
			ParamDescs = new string[paramCount];
			paramTypes = new clsPropertyDesc[paramCount];
		}

		public string MethodName { get; private set; }
		public string MethodDesc { get; private set; }
		public int ParamCount { get { return paramTypes.Length; } }

		public void SetDescription(string name, string desc)
		{
			MethodName = name;
			MethodDesc = desc;
		}

		public void setParamDesc(int index, string name, string desc)
		{
			ParamNames[index] = name;
			ParamDescs[index] = desc;
		}

		public void setParameterType(int index, clsPropertyDesc type)
		{
			paramTypes[index] = type;
		}

		public clsPropertyDesc getParameterType(int index)
		{
			return paramTypes[index];
		}

		public void DefineParameter(int index, string name, string desc, clsPropertyDesc type)
		{
			setParamDesc(index, name, desc);
			setParameterType(index, type);
		}
	}

	public class clsMethodSetProp : clsMethod
	{
		public clsMethodSetProp(string name, string desc, int id, int paramCount) : base(name, desc, id, paramCount)
		{
		}
	}

	/// <summary>
	/// A method of one performer with its own parameter values.
	/// </summary>
	public class clsAction
	{
		public readonly IMethods Performer;
		public readonly int nMethodID;
		public readonly clsProperty[] methodParams;

		public clsAction(clsMethod method)
		{
			Performer = method.owner;
			nMethodID = method.MethodID;
			methodParams = new clsProperty[method.ParamCount];
			for (int i = 0; i < methodParams.Length; i++)
				methodParams[i] = method.getParameterType(i).objProperty.Copy();
		}
	}

	public class clsTask
	{
		public readonly List<clsAction> Actions = new List<clsAction>();
	}

	public class clsEvents
	{
		public enum enuEventID { MouseDown = 0, MouseMove = 1, MouseUp = 2, KeyDown = 3, KeyUp = 4 }
	}

	public class clsEPEvent : IEvent
	{
		public readonly int EventID;
		private clsTask task;

		public clsEPEvent(int id)
		{
			EventID = id;
		}

		public clsEPEvent getBaseEvent()
		{
			return this;
		}

		public void setTask(clsTask objTask)
		{
			task = objTask;
		}

		public void epHandler(object sender, EventArgs e)
		{
			if (task != null)
				foreach (clsAction act in task.Actions)
					act.Performer.DO(act, sender, new EPSTDEventArgs());
		}
	}

	public class clsEPMouseEvent : clsEPEvent
	{
		public clsEPMouseEvent(clsEvents.enuEventID id) : base((int)id)
		{
		}

		public void epMouseHandler(object sender, MouseEventArgs e)
		{
			epHandler(sender, e);
		}
	}

	public class clsEPKeyEvent : clsEPEvent
	{
		public clsEPKeyEvent(clsEvents.enuEventID id) : base((int)id)
		{
		}

		public void epKeyHandler(object sender, KeyEventArgs e)
		{
			epHandler(sender, e);
		}
	}
}
