/*
 * Builds an in-memory tree of hardware information and saves it as XML. Each HwInfoData node keeps
 * its child nodes in its own base list, reached through Nodes, and its name/value pairs in a
 * separate HwInfoItemCollection, reached through Items. Save starts from the node it is called on,
 * and BuildXML walks the tree depth first, writing each node's items before its children.
 */
using System;
using System.Collections;
using System.Xml;
using System.Management;
using System.Windows.Forms;


namespace BelneVel.HWInfoPlugIn
{
	// Holds all subnumber informations
	[Serializable()]
	public class HwInfoData : CollectionBase
	{
		#region Private data
		/// <summary>
		/// Written as the Name attribute of the Property element that BuildXML creates for this
		/// node as a child. The name of the node that Save is called on is never written.
		/// </summary>
		private string nodeName;
		#endregion

		#region Constructors
		public HwInfoData(string name)
		{
			nodeName = name;
		}
		#endregion

		#region Properties
		public HwInfoData Nodes
		{
			get
			{
				// The children are this collection itself (Add, Remove and the indexer).
				return this;
			}
		}
		public HwInfoItemCollection Items
		{
			get
			{
				return propertyItems;
			}
		}
		#endregion

		#region HwInfoData Properties

		public class HwInfoItem
		{
			#region Private data 
			private String hwinfoname;
			private String hwinfovalue;
			#endregion

			#region Constructor
			public HwInfoItem()
			{
				hwinfoname = String.Empty;
				hwinfovalue = String.Empty;
			}
			public HwInfoItem(String parName, string parValue)
			{
				hwinfoname = parName;
				hwinfovalue = parValue;
			}
			#endregion
			#region Properties

			public String Name
			{
				get {return hwinfoname;}
				set {hwinfoname = value;}
			}

			public string Value
			{
				get{return hwinfovalue;}
				set{hwinfovalue = value;}
			}
			#endregion
		}
		#endregion

		#region HwInfoItemCollection

		public class HwInfoItemCollection : CollectionBase
		{
			public HwInfoItemCollection()
			{
			}

			#region Properties
			public virtual HwInfoItem this[int index]
			{
				get
				{
					return (HwInfoItem) List[index];
				}
				set
				{
					List[index] = value;
				}
			}
			#endregion
		
			#region Methods
			public virtual void Add(HwInfoItem parValue)
			{
				List.Add(parValue);
			}
	
			public virtual void Remove(HwInfoItem parValue)
			{
				List.Remove(parValue);
			}
			#endregion
		}
		#endregion
		#region Fields
		/// <summary>
		/// Created together with the node, so Items is never null and starts empty.
		/// </summary>
		private HwInfoItemCollection	propertyItems = new HwInfoItemCollection();
		#endregion

		#region Methods
		public virtual void Add(HwInfoData value)
		{
			List.Add(value);
		}
		public virtual void Remove(HwInfoData value)
		{
			List.Remove(value);
		}

		public virtual HwInfoData this[int index]
		{
			get
			{
				return (HwInfoData) List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Appends a Values element to node for each of data's items before any Property element
		/// for its children. An exception on one item or child is caught and the loop moves on. A
		/// child's Property element is appended before the recursion fills it, so it stays in the
		/// document even if filling fails partway.
		/// </summary>
		private void BuildXML(HwInfoData data, XmlDocument XMLdoc, XmlNode node)
		{
			XmlElement XMLvalues;
			XmlElement XMLname;
			XmlElement XMLvalue;
	
			if (data.Items.Count > 0)
			{
				foreach (HwInfoItem item in data.Items)
				{
					try
					{
						XMLvalues = XMLdoc.CreateElement("Values");
						XMLname = XMLdoc.CreateElement("Name");
						XMLname.InnerText = item.Name;
						XMLvalue = XMLdoc.CreateElement("Value");
						XMLvalue.InnerText = item.Value;
						XMLvalues.AppendChild (XMLname);
						XMLvalues.AppendChild (XMLvalue);
						node.AppendChild (XMLvalues);
					}
					catch (Exception exp)
					{
					}
				}
			}

			XmlElement XMLproperty;
			if (data.Nodes.Count > 0)
			{
				foreach (HwInfoData child in data.Nodes)
				{
					try
					{
						XMLproperty = XMLdoc.CreateElement("Property");
						XMLproperty.SetAttribute("Name", child.nodeName);
						node.AppendChild (XMLproperty);
						this.BuildXML(child, XMLdoc, XMLproperty);
					}
					catch (Exception exp)
					{
					}
				}
			}
		}

		/// <summary>
		/// Writes a UTF-8 XML file with root ArrayOfHWInfoProperties. An error while building or
		/// writing the document is passed on to the caller.
		/// </summary>
		public void Save (string fileName)
		{
			XmlDocument XMLdoc = new XmlDocument();
			XMLdoc.LoadXml ("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n<ArrayOfHWInfoProperties></ArrayOfHWInfoProperties>");

			try
			{
				// Get a collection of all nodes
				XmlNodeList _nodes = XMLdoc.GetElementsByTagName("ArrayOfHWInfoProperties");

				// _nodes[0] is the root element just loaded. For example, a root with one child
				// named CPU holding the item Speed/100 gives <ArrayOfHWInfoProperties><Property
				// Name="CPU"><Values><Name>Speed</Name><Value>100</Value></Values></Property></ArrayOfHWInfoProperties>.
				this.BuildXML(this, XMLdoc, _nodes[0]);
				XMLdoc.Save(fileName);
			}
			catch (Exception exp)
			{
				throw;
			}
		}
		#endregion
	}
}
