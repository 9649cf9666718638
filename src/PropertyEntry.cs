/*
 * Holds one named property with an ordered list of string values. The name is fixed at
 * construction, and values are appended through Add.
 */
using System;
using System.Collections;

namespace BelneVel.HWInfoPlugIn
{
	[Serializable()]
	public class PropertyEntry
	{
		#region private data
		private ArrayList values = new ArrayList();
		private string name;
		#endregion

		#region Constructor
		public PropertyEntry(string parName, string parValue)
		{
			name = parName;
			values.Clear();
			Add(parValue);
		}

		public PropertyEntry(string parName)
		{
			name = parName;
			values.Clear();
		}

		public PropertyEntry()
		{
			name = String.Empty;
			values.Clear();
		}
		#endregion

		#region public properties
		public string Name
		{
			get { return name; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// A null value is stored as the text "(null)", so values added here never put a null into
		/// ValueList.
		/// </summary>
		public void Add(string parValue)
		{
			if(parValue != null)
				values.Add(parValue);
			else 
				values.Add("(null)");
		}
		#endregion

		public ArrayList ValueList
		{
			get {return values;}
		}
	}
}
