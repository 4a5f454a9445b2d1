// Stand-in for the visual-programming host's SDK (namespace EPControl): the interfaces a performer
// implements, with the members the host calls. Not the host's own code.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public interface IEPUIDesigner
	{
	}

	public interface IUIText
	{
	}

	public enum MenuType { PAGE }

	public interface IMenu
	{
		ContextMenu CreateMenus(MenuType type);
	}

	public interface IEvent
	{
		clsEPEvent getBaseEvent();
	}

	public interface IMethods
	{
		IEPUIDesigner GroupOwner { get; set; }
		int getMethodCount();
		clsMethod getMethod(int index);
		DialogResult SetActionParameters(clsMethod Method, clsAction objAct);
		void OnSetMethodParameter(clsMethod Method);
		void DO(clsAction objAction, object sender, EPSTDEventArgs e);
	}

	public interface IEvents
	{
		int getEventCount();
		IEvent getEventByIndex(int Index);
		IEvent getEventByID(int eventID);
		string getEventNameByID(int eventID);
		string getEventDescByID(int eventID);
	}

	public interface IPerformer : IMethods, IEvents
	{
		short Version { get; }
		int ParentID { get; set; }
		void OnLanguageChange();
		void setDefault();
		void OnDeserialize();
		void setRunData(string dataName, object data);
		object getRunData(string dataName);
		void OnModeChange(bool bRun);
		void OnClosing();
		void OnRebindData();
	}

	public interface Iepid
	{
		void SetEventObject(int index, IEvent ev);
		string StaticTypeName { get; set; }
		string StaticCategory { get; }
		string StaticParentCategory { get; }
		string StaticDescription { get; set; }
		Image ImageIcon { get; set; }
		string InstanceName { get; set; }
		int ID { get; set; }
	}

	public interface IProperties
	{
		int Count { get; }
		string GetPropertyName(int index);
		string GetPropertyDesc(int index);
		clsPropertyDesc this[int index] { get; }
		clsPropertyDesc GetDescObject(int index);
		void OnPropertyChange(int index, object rawData, ref bool bReload);
		bool Changed { get; set; }
		void setProperty(int index, object key, object oValue);
		object getProperty(int index, object key);
	}

	public interface IUIResource
	{
		IUIText[] GetUITexts();
	}

	public interface IControlAttributes
	{
		string DistributionFiles();
	}
}
