// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException: queries read
// "the machine" from an XML file (STUB_MACHINE, else Machine.xml beside this assembly), again on
// every Get(), so a changed file shows on the next query:
// <Machine><Namespace Path="root\cimv2"><Win32_Processor><Name>...</Name></Win32_Processor></Namespace>
// <Service DisplayName="..."/></Machine>
// A property with Array="UInt8" or Array="Object" holds Item elements; Null="true" gives no value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace System.Management
{
	public enum CimType
	{
		Object = 13,
		UInt8 = 17,
	}

	internal static class MachineFile
	{
		public static XmlDocument Load()
		{
			string fileName = Environment.GetEnvironmentVariable("STUB_MACHINE");
			if (string.IsNullOrEmpty(fileName))
				fileName = Path.Combine(Path.GetDirectoryName(typeof(MachineFile).Assembly.Location), "Machine.xml");
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			return doc;
		}
	}

	public class ManagementScope
	{
		public ManagementScope()
			: this(@"root\cimv2")
		{
		}

		public ManagementScope(string parPath)
		{
			Path = parPath;
		}

		public string Path { get; private set; }
	}

	public class SelectQuery
	{
		public SelectQuery(string parClassName)
		{
			ClassName = parClassName;
		}

		public string ClassName { get; private set; }
	}

	public class ManagementObjectSearcher
	{
		private ManagementScope scope;
		private SelectQuery query;

		public ManagementObjectSearcher(ManagementScope parScope, SelectQuery parQuery)
		{
			scope = parScope;
			query = parQuery;
		}

		/// <summary>
		/// The instances of the class in the scope's namespace; none for an unknown namespace or class.
		/// </summary>
		public ManagementObjectCollection Get()
		{
			List<ManagementBaseObject> instances = new List<ManagementBaseObject>();
			foreach (XmlElement nameSpace in MachineFile.Load().DocumentElement.SelectNodes("Namespace"))
			{
				if (string.Equals(nameSpace.GetAttribute("Path"), scope.Path, StringComparison.OrdinalIgnoreCase))
				{
					foreach (XmlElement instance in nameSpace.SelectNodes(query.ClassName))
						instances.Add(new ManagementBaseObject(instance));
				}
			}
			return new ManagementObjectCollection(instances);
		}
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private List<ManagementBaseObject> instances;

		internal ManagementObjectCollection(List<ManagementBaseObject> parInstances)
		{
			instances = parInstances;
		}

		public IEnumerator GetEnumerator()
		{
			return instances.GetEnumerator();
		}

		/// <summary>
		/// The instances are read from the file and hold nothing to release.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class ManagementBaseObject : ComponentModel.Component
	{
		private List<PropertyData> properties = new List<PropertyData>();

		internal ManagementBaseObject(XmlElement parInstance)
		{
			foreach (XmlElement property in parInstance.ChildNodes)
				properties.Add(new PropertyData(property));
		}

		public PropertyData[] Properties
		{
			get { return properties.ToArray(); }
		}
	}

	public class PropertyData
	{
		internal PropertyData(XmlElement parProperty)
		{
			Name = parProperty.Name;
			IsArray = parProperty.HasAttribute("Array");
			if (IsArray)
				Type = (CimType)Enum.Parse(typeof(CimType), parProperty.GetAttribute("Array"));

			if (parProperty.GetAttribute("Null") == "true")
			{
				Value = null;
			}
			else if (!IsArray)
			{
				Value = parProperty.InnerText;
			}
			else
			{
				XmlNodeList items = parProperty.SelectNodes("Item");
				if (Type == CimType.UInt8)
				{
					byte[] bytes = new byte[items.Count];
					for (int i = 0; i < items.Count; i++)
						bytes[i] = Convert.ToByte(items[i].InnerText);
					Value = bytes;
				}
				else
				{
					object[] objects = new object[items.Count];
					for (int i = 0; i < items.Count; i++)
						objects[i] = items[i].InnerText;
					Value = objects;
				}
			}
		}

		#region Properties
		public string Name { get; private set; }
		public object Value { get; private set; }
		public bool IsArray { get; private set; }
		public CimType Type { get; private set; }
		#endregion
	}
}
