// Stand-in for the visual-programming host's SDK (namespace EPControl): the property store, the
// property kinds, their value types and conversions. A value may be stored typed or as the text a
// property grid hands in; the conversions take either. Not the host's own code.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace EPControl
{
	public class clsProperty
	{
		private object value;

		public object getValue()
		{
			return value;
		}

		public object getCoreValue()
		{
			return value;
		}

		public object getCoreValue(object key)
		{
			return value;
		}

		public bool setProperty(object oValue)
		{
			value = oValue;
			return true;
		}

		public bool setProperty(object key, object oValue)
		{
			return setProperty(oValue);
		}

		public bool IsMultipleValued()
		{
			return false;
		}

		internal clsProperty Copy()
		{
			return (clsProperty)MemberwiseClone();
		}

		public static int ToInt(object v)
		{
			return Convert.ToInt32(v, CultureInfo.InvariantCulture);
		}

		public static ushort ToU16(object v)
		{
			return Convert.ToUInt16(v, CultureInfo.InvariantCulture);
		}

		public static uint ToU32(object v)
		{
			return Convert.ToUInt32(v, CultureInfo.InvariantCulture);
		}

		public static bool ToBool(object v)
		{
			return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A number is a Win32 COLORREF; text is a color name or #RRGGBB.
		/// </summary>
		public static Color ToColor(object v)
		{
			if (v is Color)
				return (Color)v;
			if (v is string)
				return ColorTranslator.FromHtml((string)v);
			return ColorTranslator.FromWin32(ToInt(v));
		}

		public static string ToString(object v)
		{
			return v == null ? "" : v.ToString();
		}

		public static T ToEnum<T>(object v)
		{
			if (v is string)
				return (T)Enum.Parse(typeof(T), (string)v, true);
			return (T)Enum.ToObject(typeof(T), ToInt(v));
		}

		public static void AssignOwner(IProperties owner)
		{
			for (int i = 0; i < owner.Count; i++)
				owner.GetDescObject(i).SetOwner(owner);
		}
	}

	public class clsPropPerformer : clsProperty
	{
		public object Performer { get { return getCoreValue(); } }
	}

	public class clsPropPerformerProp : clsProperty
	{
	}

	public class clsPropertyDesc
	{
		public clsProperty objProperty = new clsProperty();
		public bool bReadOnly;
		public bool bRuntimeReadOnly;
		public int nAttributes;
		public object Owner;

		public clsPropertyDesc()
		{
		}

		public clsPropertyDesc(int id, bool bStandard, object defValue)
		{
			objProperty.setProperty(defValue);
		}

		public void SetOwner(object owner)
		{
			Owner = owner;
		}
	}

	public class clsPropBoolDesc : clsPropertyDesc
	{
		public clsPropBoolDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropFileDesc : clsPropertyDesc
	{
		public string sTitle, sFilter;
		public clsPropFileDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropPointDesc : clsPropertyDesc
	{
		public clsPropPointDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropSizeDesc : clsPropertyDesc
	{
		public clsPropSizeDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropPrintOptionDesc : clsPropertyDesc
	{
		public clsPropPrintOptionDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropPerformerPropDesc : clsPropertyDesc
	{
		public bool bRestrictToOwner, bAllowInPlaceEdit;
		public clsPropPerformerPropDesc()
		{
			objProperty = new clsPropPerformerProp();
		}
	}

	public class clsPropEventDesc : clsPropertyDesc
	{
		public bool bWritableEvent;
		public clsPropEventDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropActionsDesc : clsPropertyDesc
	{
		public clsPropActionsDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropCursorDesc : clsPropertyDesc
	{
		public clsPropCursorDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsEPcolorDesc : clsPropertyDesc
	{
		public clsEPcolorDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropBorderStyleDesc : clsPropertyDesc
	{
		public clsPropBorderStyleDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropSizeModeDesc : clsPropertyDesc
	{
		public clsPropSizeModeDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	public class clsPropMenuPerformerDesc : clsPropertyDesc
	{
		public clsPropMenuPerformerDesc(int id, bool bStandard, object defValue)
		{
			objProperty = new clsPropPerformer();
			objProperty.setProperty(defValue);
		}
	}

	public class PropDockStyleDesc : clsPropertyDesc
	{
		public PropDockStyleDesc(int id, bool bStandard, object defValue) : base(id, bStandard, defValue) { }
	}

	[Serializable]
	public class EPCursor
	{
		private readonly string name;

		public EPCursor() : this("Default") { }

		public EPCursor(string cursorName)
		{
			name = cursorName;
		}

		public Cursor cur
		{
			get
			{
				PropertyInfo p = typeof(Cursors).GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
				if (p == null)
					throw new ArgumentException("no cursor " + name);
				return (Cursor)p.GetValue(null, null);
			}
		}

		public override string ToString()
		{
			return name;
		}
	}

	[Serializable]
	public class clsPerformer
	{
		public int ControlID, PageID;
	}

	[Serializable]
	public class clsEventID
	{
		public int EventID;
		public clsPerformer EventOwner;
	}

	[Serializable]
	public class clsPerformerActions
	{
		public bool bIsTask;
		public int ActionID;
	}

	[Serializable]
	public class clsPerformerProp
	{
		public int PropertyID, AdditionalID;
	}

	/// <summary>
	/// The PictureBox modes under their own values, then the host's extended modes.
	/// </summary>
	public enum enumPicSizeMode { Normal, StretchImage, AutoSize, CenterImage, Zoom, Tile }

	public enum enumPrintOption { ScaleCanvasToPage, Scale }

	public class clsPropFile
	{
		/// <summary>
		/// A relative name is taken against the current folder.
		/// </summary>
		public static string GetFilePath(string name)
		{
			return Path.Combine(Environment.CurrentDirectory, name);
		}
	}

	public class clsPropCursor
	{
		public static EPCursor ToEPCursor(object v)
		{
			return v as EPCursor ?? new EPCursor(v.ToString());
		}
	}

	public class clsPropBorderStyle
	{
		public static BorderStyle ToBorderStyle(object v)
		{
			return clsProperty.ToEnum<BorderStyle>(v);
		}
	}

	public class clsPropSizeMode
	{
		public static enumPicSizeMode ToExtPictureBoxSizeMode(object v)
		{
			return clsProperty.ToEnum<enumPicSizeMode>(v);
		}

		public static bool IsExtendedMode(enumPicSizeMode mode)
		{
			return mode > enumPicSizeMode.Zoom;
		}

		public static PictureBoxSizeMode ToPictureBoxSizeMode(enumPicSizeMode mode)
		{
			return (PictureBoxSizeMode)mode;
		}
	}

	public class clsPropPrintOption
	{
		public static enumPrintOption ToPrintOption(object v)
		{
			return clsProperty.ToEnum<enumPrintOption>(v);
		}
	}

	public class PropDockStyle
	{
		public static DockStyle ToDockStyle(object v)
		{
			return clsProperty.ToEnum<DockStyle>(v);
		}
	}
}
