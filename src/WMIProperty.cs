/*
 * Wraps one WMI property value as a PropertyEntry of strings, together with the namespace, class
 * name and instance index it came from. The name-only constructor makes a placeholder holding "?".
 * The PropertyData constructor stores a scalar's text, each element of a byte or object array, or
 * "(null)" for a null array.
 */
using System;
using System.Management;


namespace BelneVel.HWInfoPlugIn
{
	[Serializable()]
	public class WMIProperty
	{
		private string nameSpace;
		private string className;
		private int instanceIdx;

		private PropertyEntry propEntry = new PropertyEntry();
		public WMIProperty(string parName, string parNameSpace, string parClassName, int parInstanceIdx)
		{
			propEntry = new PropertyEntry(parName);
			propEntry.Add("?");
			nameSpace = parNameSpace;
			className = parClassName;
			instanceIdx = parInstanceIdx;
		}
		public WMIProperty(PropertyData parPropertyData, string parNameSpace, string parClassName, int parInstanceIdx)
		{
			propEntry = new PropertyEntry(parPropertyData.Name);
			nameSpace = parNameSpace;
			className = parClassName;
			instanceIdx = parInstanceIdx;
			if (!parPropertyData.IsArray)
			{
				// A null scalar is added as null, so the value list still has one element.
				propEntry.Add(parPropertyData.Value == null ? null : parPropertyData.Value.ToString());
			}
			else 
			{
				if (parPropertyData.Value == null) 
				{
					propEntry.Add("(null)");
					return;
				}
				if (parPropertyData.Type == CimType.UInt8)
				{
					foreach (byte actByte in (byte[])parPropertyData.Value)
					{
						propEntry.Add(actByte.ToString());
					}
				}
				// Arrays of other CIM types add no values, and null elements of object arrays are
				// skipped.
				if (parPropertyData.Type == CimType.Object)
				{
					foreach (object obj in (object[])parPropertyData.Value)
					{
						if (obj != null) propEntry.Add(obj.ToString());
					}
				}
			}
		}

		public int InstanceIdx
		{
			get { return instanceIdx; }
		}
		public PropertyEntry Entry
		{
			get { return propEntry; }
			// WMIProperties.Add uses this setter to replace the value of an existing property.
			set { propEntry = value; }
		}
	
	}
}
