/*
 * Holds a named group of WMIProperty entries read from one XML settings element, and derives
 * display data from it: a label, icon indices, a sort value and an auto-refresh interval. The XML
 * constructor reads the element's attributes, and Add then fills the list, merging entries by
 * property name so that a later entry replaces the PropertyEntry of an earlier one with the same
 * name. TagName, OrderValue and the status LED icon all look up values among the stored entries,
 * so they reflect whatever was added last. WMIPropertiesEnumerator walks the list through the int
 * indexer and Count.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace BelneVel.HWInfoPlugIn
{
	public class WMIProperties : IEnumerable
	{
		private string name = String.Empty; // Name of group
		private string entryType = String.Empty; // Name of the settings tag
		private string nameSpace = String.Empty; // WMI namespace
		private string tagName = String.Empty; // translated Name
		/// <summary>
		/// An HWIconIndex value: 0 when the Icon attribute is missing or unknown, or -1 for
		/// StatusLED, which makes the icon properties compute an LED icon from the stored entries.
		/// </summary>
		private int iconIndex;
		private bool showEmptyProperties;
		private string orderBy = String.Empty;
		/// <summary>
		/// Refresh interval in whole seconds; 0 disables CheckTimer.
		/// </summary>
		private int autoRefresh;
		/// <summary>
		/// Whole seconds accumulated by CheckTimer since it last returned true.
		/// </summary>
		private int timerValue;

		ArrayList			wmiList;
		HWInfo				parent = null;

		private const string _tagName              = "Name";
		private const string _tagNameSpace	       = "Namespace";
		private const string _tagIcon              = "Icon";
		private const string _tagTag		       = "Tag";
		private const string _tagShowEmptyProperties = "ShowEmptyProperties";
		private const string _tagOrderBy		   = "OrderBy";
		private const string _tagStatusLED		   = "StatusLED";
		private const string _tagAutoRefresh	   = "AutoRefresh";

		/// <summary>
		/// Icon names GetIconIndex accepts, matched by enum member name. Values step by two,
		/// leaving the following odd index for SelectedIconIndex.
		/// </summary>
		private HWIconIndex[] IconNameList = { HWIconIndex.Empty, HWIconIndex.Cabinet, HWIconIndex.Robot, HWIconIndex.PC,
												 HWIconIndex.Electronic, HWIconIndex.System, HWIconIndex.Info, 
												 HWIconIndex.LEDgray, HWIconIndex.LEDgreen, HWIconIndex.LEDyellow, HWIconIndex.LEDred};
		public enum HWIconIndex 
		{
			Empty = 0,
			Cabinet = 2, Robot = 4, PC = 6, Electronic = 8, System = 10, Info = 12, 
			LEDgray = 14, LEDgreen = 16, LEDyellow = 18, LEDred = 20
		}

		/// <summary>
		/// Codes read from the LEDStatus property; each shares its value with the HWIconIndex
		/// member of the same name.
		/// </summary>
		public enum LEDstatusCodes
		{
			LEDred = 20, LEDyellow = 18,	LEDgreen = 16
		}
		
		public WMIProperties(HWInfo parParent, XmlElement actType)
		{
			parent = parParent;
			wmiList = new ArrayList();

			entryType = actType.Name;
			// A missing Name attribute gives null, not an empty string.
			name = actType.Attributes[_tagName] == null ? null : actType.Attributes[_tagName].Value;
			nameSpace = actType.Attributes[_tagNameSpace] == null ? string.Empty : actType.Attributes[_tagNameSpace].Value;
			iconIndex = actType.Attributes[_tagIcon] == null ? 0 : GetIconIndex (actType.Attributes[_tagIcon].Value);
			tagName = actType.Attributes[_tagTag] == null ? null : actType.Attributes[_tagTag].Value;
			// A bad ShowEmptyProperties or AutoRefresh value is swallowed; if the boolean parse
			// throws, AutoRefresh is never read and stays 0.
			try
			{
				showEmptyProperties = actType.Attributes[_tagShowEmptyProperties] == null ? false : Convert.ToBoolean (actType.Attributes[_tagShowEmptyProperties].Value);
				autoRefresh = actType.Attributes[_tagAutoRefresh] == null ? 0 : Convert.ToInt32(actType.Attributes[_tagAutoRefresh].Value);
			}
			catch (Exception){}
			// Defaults to "Name", so OrderValue then uses the value of a property called Name.
			orderBy = actType.Attributes[_tagOrderBy] == null ? _tagName : actType.Attributes[_tagOrderBy].Value;
		}

		public WMIProperties(HWInfo parParent)
		{
			parent = parParent;
			wmiList = new ArrayList();
		}

		/// <summary>
		/// Null is ignored. A match by name replaces only the existing entry's PropertyEntry,
		/// keeping its position and InstanceIdx; otherwise the property is appended.
		/// </summary>
		public void Add (WMIProperty newProp)
		{
			if (newProp  == null) return;
			foreach (WMIProperty prop in wmiList)
			{
				if (prop.Entry.Name == newProp.Entry.Name)
				{
					prop.Entry = newProp.Entry;
					return;
				}
			}
			wmiList.Add (newProp);
		}
		public void AddRange (WMIProperties props)
		{
			foreach (WMIProperty prop in props)
			{
				Add (prop);
			}
		}


		public WMIProperty this[int index] 
		{
			get 
			{
				if (index < wmiList.Count) 
				return (WMIProperty) wmiList[index];
				else 
					throw new IndexOutOfRangeException("Attempt to retrieve element " 
						+ index + ". Only " 
						+ wmiList.Count + "elements available.");
			}
		}

		public WMIProperty this[string pName] 
		{
			get 
			{
				foreach (WMIProperty prop in wmiList)
				{
					// Returns the first property with that name, or null when none matches.
					if (prop.Entry.Name == pName) return prop;
				}
				return null;
			}
		}

		public void Clear()
		{
			wmiList.Clear();
		}

		public int Count 
		{
			get 
			{
				return wmiList.Count;
			}
		}
		#region IEnumerable Members

		public string EntryType
		{
			get { return (entryType); }
		}
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string NameSpace
		{
			get { return nameSpace; }
		}
		public string TagName
		{
			get 
			{ 
				// A missing tag yields the group name. A plain tag is translated through the
				// parent, or yields the name when there is no parent. A tag "$X" translates the
				// first value of the stored property named X; if none matches or the lookup
				// throws, the raw tag with its "$" is returned.
				if (tagName == null) return name;
				if (!tagName.StartsWith ("$")) 
				{
					if (parent != null) return parent.GetLanguageString (tagName); 
					else return name;
				}
				try
				{
					string original = tagName.Substring(1);
					foreach (WMIProperty Prop in wmiList)
					{
						if (Prop.Entry.Name == original)
						{
							return parent.GetLanguageString (Prop.Entry.ValueList[0].ToString());
						}
					}
				}
				catch (Exception) {}
				return tagName;
			}
		}
		public int IconIndex
		{
			get 
			{
				// In StatusLED mode, normal and selected icons are the same LED icon.
				if (iconIndex == -1) return GetStatusLEDIconIndex();

				return iconIndex;
			}
		}
		public int SelectedIconIndex
		{
			get 
			{
				if (iconIndex == -1) return GetStatusLEDIconIndex();

				return iconIndex + 1;
			}
		}
		public bool ShowEmptyProperties
		{
			get { return showEmptyProperties; }
		}
		public string OrderBy
		{
			get { return orderBy; }
			set { orderBy = value; }
		}

		public string OrderValue
		{
			get 
			{
				foreach (WMIProperty prop in wmiList)
				{
					// Uses the first property named orderBy that has at least one value; otherwise
					// falls back to the group name.
					if (prop.Entry.Name == orderBy && prop.Entry.ValueList.Count > 0) return prop.Entry.ValueList[0].ToString();
				}
				return name;
			}
		}

		public int AutoRefreshMS
		{
			// Seconds to milliseconds, e.g. 5 gives 5000.
			get {return autoRefresh * 1000 ;}
		}

		public IEnumerator GetEnumerator()
		{
			return new WMIPropertiesEnumerator (this);
		}

		public bool CheckTimer (int elapsedTimeMS)
		{
			if (autoRefresh == 0) return false;
			// Integer division drops the remainder on each call, so calls of under 1000 ms add
			// nothing.
			timerValue += elapsedTimeMS / 1000;
			// With autoRefresh 3 and calls of 1000 ms, the third call returns true and resets the
			// count.
			if (timerValue >= autoRefresh) 
			{
				timerValue = 0;
				return true;
			}
			return false;
		}
		#endregion
		/// <summary>
		/// Reads the first value of the LEDStatus property; if it is missing or not numeric, the
		/// red code stays and the red icon is shown. Any other number gives the gray icon, while
		/// "16" gives the green icon.
		/// </summary>
		private int GetStatusLEDIconIndex()
		{
			int returnVal = iconIndex;

			int ledValue = (int)LEDstatusCodes.LEDred;
			try 
			{
				ledValue = Convert.ToInt32 (this["LEDStatus"].Entry.ValueList[0]);
			}
			catch (Exception){}

			switch ((LEDstatusCodes)ledValue)
			{
				case	LEDstatusCodes.LEDgreen: returnVal = (int)HWIconIndex.LEDgreen; break;
				case  LEDstatusCodes.LEDyellow: returnVal = (int)HWIconIndex.LEDyellow; break;
				case  LEDstatusCodes.LEDred: returnVal = (int)HWIconIndex.LEDred; break;
				default : returnVal = (int)HWIconIndex.LEDgray; break;
			}
			return returnVal;

		}
		private int GetIconIndex (string IconName)
		{
			// StatusLED returns -1, which switches the icon properties into LED mode.
			if (IconName == _tagStatusLED) return -1;
			foreach (HWIconIndex icoEnum in IconNameList)
			{
				if (icoEnum.ToString() == IconName) return (int)icoEnum;
			}
			// Unknown names give 0, the Empty icon.
			return 0;
		}
	}

	/// <summary>
	/// Starts before the first element; Current throws outside the range and reads through the
	/// indexer, so it sees the list as it is at that moment.
	/// </summary>
	public class WMIPropertiesEnumerator : IEnumerator
	{
		private WMIProperties propertyList;
		private int readIndex;
		public WMIPropertiesEnumerator(WMIProperties parPropertyList)
		{
			propertyList = parPropertyList;
			readIndex = -1;
		}
		public bool MoveNext()
		{
			readIndex++;
			return (readIndex < propertyList.Count);
		}
		public object Current
		{
			get
			{
				if (readIndex < 0 || readIndex >= propertyList.Count)
				{
					throw new InvalidOperationException("Wrong enumeration of WMIProperties");
				}
				else return propertyList[readIndex];
			}
		}
		public void Reset()
		{
			readIndex = -1;
		}
	}
}
