using System;
using System.Drawing;
using System.Resources;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Xml;
using System.Management;
using System.Windows.Forms;
using System.ServiceProcess;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Commands;
using BelneVel.PlugIn;

namespace BelneVel.HWInfoPlugIn
{
	[PlugInPlacement(DispPlacement.top, CommandBarMode = CmdBarMode.Normal, DisplayMode = DispMode.tabbed)]
	public class HWInfo : PlugInBase
	{
		#region private member fields

		private System.ComponentModel.IContainer components;
		private Splitter splitter1;
		private TreeView InfoTree;
		private DataGrid dataGrid1;
		private System.Windows.Forms.Timer timer1;
		private ImageList imageList;
		private DataTable PropertyTable;
		private string lngHwiName = "HwiName";
		private string lngHwiValue = "HwiValue";
		private string lngHwiEmpty = "HwiEmpty";
		private readonly int MinTimerValue = 5000; //5 seconds
		#endregion

		#region Enumerations
		/// <summary>
		/// Defining the Messages for the MessageWindow
		/// </summary>
		public enum Messages : int
		{
			/// <summary>
			/// Export done
			/// Variable1: Pfad
			/// </summary>
			HwiExpMsg = 1,
			/// <summary>
			/// Export failed
			/// </summary>
			HwiExpErr = 2,
			/// <summary>
			/// WMI Scan failed
			/// </summary>
			HwiWmiErr = 3,
			/// <summary>
			/// Configuration file not read
			/// Variable1: error
			/// </summary>
			HwiCfgErr = 4,
		}
		/// <summary>
		/// Defining the Softkeys of this plug in
		/// </summary>
		public enum SK : int
		{
			/// <summary>
			/// Export of the data structure
			/// </summary>
			SelectExport = 10,
			/// <summary>
			/// Read the data again
			/// </summary>
			SelectRefresh = 11,
			/// <summary>
			/// Reload data structure
			/// </summary>
			SelectReload = 12,
		}
		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Construction of the plug in
		/// </summary>
		/// <param name="dispMode">defines if the plug-in is displayed horizontally or vertically</param>
		/// <param name="commandBarMode">defines the command bar mode</param>
		public HWInfo (DispMode dispMode, CmdBarMode commandBarMode)
			: base (dispMode, commandBarMode)
		{
			// Designer Support
			InitializeComponent();

			// softkey events	
			SetCommandMap (new CommandItem [] {
				new CommandItem ((short)SK.SelectExport, new CommandItem.CommandDelegate (SelectExport)),
				new CommandItem ((short)SK.SelectRefresh, new CommandItem.CommandDelegate (SelectRefresh)),
				new CommandItem ((short)SK.SelectReload, new CommandItem.CommandDelegate (SelectReload)),
				});

			// initial the Tree
			try
			{
				// Any failure while building the initial tree is swallowed, so construction always
				// completes and the tree may stay empty until Show reloads it.
				FillTree();
			}
			catch (Exception)
			{
			}
		}
		#endregion // Constructor/Destructor

		#region Methods
		
		#region performance data

		/// <summary>
		/// Returns null when the query fails. An empty scope uses the default WMI namespace of the
		/// local machine.
		/// </summary>
		private ManagementObjectCollection GetClassInstances(string sNameSpace, string sClassName)
		{
			ManagementObjectCollection aCollection = null;

			SelectQuery aSelectQuery = new SelectQuery(sClassName);

			// Handle to the WMI manager object
			ManagementScope aManager = (sNameSpace == string.Empty ? new ManagementScope() : new ManagementScope(sNameSpace));

			ManagementObjectSearcher aSearcher = new ManagementObjectSearcher(aManager, aSelectQuery);

			// enumerate all the elements of the class
			try
			{
				aCollection = aSearcher.Get();
			}
			catch (Exception ex) 
			{
				return aCollection;
			}

			return aCollection;
		}

		/// <summary>
		/// Counts non-null instances by enumerating the collection. A null collection or a failing
		/// enumeration both give 0, so callers cannot tell "no instances" from "access failed"
		/// here.
		/// </summary>
		private int GetInstanceCount(ManagementObjectCollection objCollection)
		{
			int ret = 0;

			try
			{
				foreach (ManagementBaseObject MBO in objCollection)
					if (MBO != null) ret++;
			}
			catch (Exception ex)
			{
				ret = 0;
			}

			return ret;
		}
		/// <summary>
		/// With sKey "*", every property of the instance is added. With a concrete name, exactly
		/// one entry is added: the real property, or a placeholder built from the name alone, so
		/// configured rows always appear.
		/// </summary>
		private void FillPropertyList(string sKey, ManagementBaseObject MBO, int InstanceNum, WMIProperties wmiProperties)
		{
			bool FoundProperty = false;

			//Display all keys of specific type.

			foreach (PropertyData Data in MBO.Properties)
			{
				try
				{
					if ((Data.Name == sKey) || (sKey == "*"))
					{
						// WMIProperties.Add gets the instance number so later refreshes can match
						// the entry back to the same WMI instance.
						wmiProperties.Add(new WMIProperty(Data, wmiProperties.NameSpace, wmiProperties.Name, InstanceNum));
						FoundProperty = true;
					}
				}
				catch (Exception ex)
				{
				}
			}
			//display <sKey> even if not found.
			if (!FoundProperty && (sKey != "*"))
			{
				wmiProperties.Add(new WMIProperty(sKey, wmiProperties.NameSpace, wmiProperties.Name, InstanceNum));
			}
		}

		// Fills the given treeNodes with the data collected by the configuration file
		// and the WMI class performance data.
		private void ScanClassInstances(XmlElement actXmlNode, WMIProperties wmiProperties, TreeNodeCollection treeNodes)
		{
			// The class is queried twice, once to count and once to enumerate, because enumerating
			// the first collection here would consume it before the loop.
			int instanceCount = GetInstanceCount(GetClassInstances(wmiProperties.NameSpace, wmiProperties.Name));

			ManagementObjectCollection colInstances = GetClassInstances(wmiProperties.NameSpace, wmiProperties.Name);
			// Instance numbers are 1-based and follow enumeration order, so they stay valid only
			// while WMI returns instances in the same order.
			int Instance = 1;

			// check if access failed
			if (colInstances == null)
				return;

			// for an WMI class without instances create an empty entry discribedt with an configured name.
			if ((instanceCount == 0) && wmiProperties.ShowEmptyProperties)
			{
				// Placeholder node for a configured class with no instances. It is added at the
				// end and not sorted by OrderValue.
				TreeNode nodeClassInstances = new TreeNode(wmiProperties.TagName);
				nodeClassInstances.ImageIndex		= wmiProperties.IconIndex;
				nodeClassInstances.SelectedImageIndex = wmiProperties.SelectedIconIndex;
				nodeClassInstances.Tag = wmiProperties;
				treeNodes.Add(nodeClassInstances);
				return;
			}
			
			// for the regulare case:
			foreach (ManagementBaseObject MBO in colInstances)
			{
				TreeNode newnodeProperties = new TreeNode();

				// Each instance gets its own WMIProperties built from the same XML element. The
				// passed-in wmiProperties is used only for namespace, class name and the empty
				// case.
				WMIProperties newWmiProperties = new WMIProperties(this, actXmlNode);

				foreach (XmlElement item in actXmlNode.ChildNodes)
				{
					if (item.Name == "Property")
					{
						FillPropertyList(item.InnerText, MBO, Instance, newWmiProperties);
					}

					if (item.Name == "Class")
					{
						WMIProperties wmiChildProperties = new WMIProperties(this, item);
						// Nested Class elements are scanned without any filter, so every instance
						// of the child class appears under each parent instance.
						ScanClassInstances(item, wmiChildProperties, newnodeProperties.Nodes);
					}
				}

				newnodeProperties.Tag				= newWmiProperties;
				newnodeProperties.Text				= newWmiProperties.TagName;
				newnodeProperties.ImageIndex		= newWmiProperties.IconIndex;
				newnodeProperties.SelectedImageIndex = newWmiProperties.SelectedIconIndex;

				// Finds the first sibling whose OrderValue sorts after the new one, so insertion
				// keeps siblings ordered. Equal keys keep insertion order. Nodes without
				// WMIProperties tags are passed over, and the position still counts them.
				int ItemPos = 0;
				// sort wmiProperties by the sort key
				foreach (TreeNode sibling in treeNodes)
				{
					WMIProperties propKey = sibling.Tag as WMIProperties;
					if (propKey != null)
					{
						if (String.Compare(propKey.OrderValue, newWmiProperties.OrderValue) > 0 )
						{
							break;
						}
					}
					ItemPos++;
				}

				treeNodes.Insert( ItemPos , newnodeProperties );
				Instance++;
			}
		}

		// Scans the configuration file and the WMI class performance data.
		// Fills the structures of given tree nodes.
		private void ScanXmlClasses(XmlNodeList typeList, TreeNodeCollection treeNodes)
		{
			foreach (XmlElement actNode in typeList)
			{
				WMIProperties wmiProperties = new WMIProperties(this, actNode);
				if (actNode.Name != null)
				{
					if (wmiProperties.EntryType == "Class")
					{
						ScanClassInstances(actNode, wmiProperties, treeNodes);
					}

					if (wmiProperties.EntryType == "Group")
					{
						TreeNode newnodeParent = new TreeNode(wmiProperties.TagName);
						newnodeParent.ImageIndex			= wmiProperties.IconIndex;
						newnodeParent.SelectedImageIndex	= wmiProperties.SelectedIconIndex;
						newnodeParent.Tag					= wmiProperties;
						ScanXmlClasses(actNode.ChildNodes, newnodeParent.Nodes);
						treeNodes.Add(newnodeParent);
					}
				}
			}
		}

		/// <summary>
		/// Returns the value of the requested WMI property.
		/// </summary>
		/// <param name="sNameSpace">Used WMI name space</param>
		/// <param name="sClassName">Name of the WMI class</param>
		/// <param name="sProperty">property name</param>
		/// <param name="nInstance">instance number (starts with 1)</param>
		/// <returns></returns>
		private string GetSpecifiedProperty(string sNameSpace, string sClassName, string sProperty, int nInstance)
		{
			// The result stays empty when the class, instance or property is missing or its value
			// is null. FillTree treats empty as an unknown hardware type.
			string RetVal = string.Empty;
			int Instance = 1;

			// get all instances of the control device
			ManagementObjectCollection colInstances = GetClassInstances(sNameSpace, sClassName);

			try
			{
				// find requested
				foreach (ManagementBaseObject MBO in colInstances)
				{
					if (Instance == nInstance)
					{
						// find requested property 
						foreach (PropertyData Data in MBO.Properties)
						{
							try
							{
								// A null Value throws here and is caught, which skips that
								// property.
								if (Data.Name == sProperty) return Data.Value.ToString();
							}
							catch (Exception ex)
							{
							}
						}
					
						// Instance is only incremented inside the match branch. Because it starts
						// at 1, only nInstance == 1 can ever match.
						Instance++;
					}
				}
			}
			catch (Exception ex)
			{
			}
				
			return RetVal;
		}
		
		#endregion // performance data

		private void FillTree()
		{
			// Display the busy cursor
			Cursor.Current = Cursors.WaitCursor;

			// Clear the TreeView.
			InfoTree.CollapseAll();
			InfoTree.Nodes.Clear();
			// Unbinding the grid first keeps it from showing rows of nodes that no longer exist.
			this.dataGrid1.SetDataBinding(null, null);

			// check if the HW type is on an incorrect or unknown setting
			string HWType = GetSpecifiedProperty(@"root\BelneVel", "ControlHardware", "Name", 1);

			// An empty or "None" hardware name falls back to the "default" section of the
			// configuration file after reporting HwiWmiErr.
			if ((HWType == string.Empty) || (HWType == "None"))
			{
				SendInfo(Messages.HwiWmiErr, "");
				HWType = "default";
			}

			// first of all store the actual language.
			lngHwiName = GetLanguageString("HwiName");
			lngHwiValue = GetLanguageString("HwiValue");
			lngHwiEmpty = GetLanguageString("HwiEmpty");

			// check if the requested HW type is configured
			XmlDocument doc = new XmlDocument();
			// No resolver, so loading the configuration never fetches external DTDs or entities.
			doc.XmlResolver = null;
			try
			{
				string file = new Uri(this.GetType().Assembly.CodeBase).LocalPath;
				string configFile = Path.GetDirectoryName (file) + @"\HwInfo.xml";

				doc.Load(configFile);
			}
			catch (Exception exp)
			{
				// Both early returns leave the timer untouched and the tree empty.
				SendInfo(Messages.HwiCfgErr, exp.Message);
				Cursor.Current = Cursors.Default;
				return;
			}

			// We convert the configuration data to a binary tree and display it
			XmlNode rootNode = doc.SelectSingleNode("HwInfo");
			if (rootNode == null)
			{
				Cursor.Current = Cursors.Default;
				return;
			}

			// first scan the configured HW type
			foreach (XmlElement typeNode in rootNode)
			{
				// Only the first child element named after the hardware type is scanned. An
				// unmatched type yields an empty tree.
				if (typeNode.Name == HWType)
				{
					ScanXmlClasses(typeNode.ChildNodes, InfoTree.Nodes);
					break;
				}
			}

			Cursor.Current = Cursors.Default;

			UpdateNodesLanguage(InfoTree.Nodes);

			dataGrid1.CaptionText = "(" + lngHwiEmpty + ")";

			// Timer interval is recalculated from the freshly built tree.
			SetTimerValues(true);
		}

		private void UpdateAfterSelect(TreeNode node)
		{
			if (node == null) return;
			
			// A node without a WMIProperties tag throws a cast or null error here.
			WMIProperties wmiProperties = (WMIProperties)node.Tag;

			// A collapsed grid is not updated, and dataGrid1_SizeChanged refreshes once it gets
			// width again.
			if (dataGrid1.Width == 0) return;

			dataGrid1.SetDataBinding(null, null);
			dataGrid1.CaptionText = "";
			this.PropertyTable.Rows.Clear();

			if (wmiProperties.Count == 0)
			{
				dataGrid1.CaptionText = "(" + lngHwiEmpty + ")";
				return;
			}

			try
			{
				foreach (WMIProperty wmiItem in wmiProperties)
				{
					string allValues = string.Empty;
					DataRow Row = this.PropertyTable.NewRow();

					Row[lngHwiName] = wmiItem.Entry.Name;

					foreach (string actValue in wmiItem.Entry.ValueList)
					{
						// Several values are joined with "; ", for example "a", "b", "c" gives "a;
						// b; c".
						if (wmiItem.Entry.ValueList.Count == 1)
						{
							allValues = actValue;
						}
						else
						{
							if (allValues == string.Empty)
								allValues = actValue;
							else
								allValues += "; " + actValue;
						}
					}
					
					Row[lngHwiValue] = allValues;

					this.PropertyTable.Rows.Add(Row);
				}

				dataGrid1.CaptionText = node.Text;
				dataGrid1.DataSource = this.PropertyTable;
			}
			catch (Exception ex)
			{
			}
		}

		// looking through all TreeNodes for a shorter update interval.
		// the lowest timer intervall will be returned.
		private int GetMinimumTimerFrequency(TreeNodeCollection nodes, int lowerLimit)
		{
			// Returns the smallest nonzero AutoRefreshMS in the subtree, clamped to at least
			// MinTimerValue. 0 means no node asks for refresh. For example, 2000 and 8000 give
			// 5000.
			if (nodes != null)
			{
				foreach (TreeNode node in nodes)
				{
					WMIProperties wmiProperties = node.Tag as WMIProperties;
					if (wmiProperties != null)
					{
						if (wmiProperties.AutoRefreshMS != 0)
						{
							if (lowerLimit == 0) lowerLimit = wmiProperties.AutoRefreshMS;

							// determine lower refreshdata time interval
							lowerLimit = Math.Min(wmiProperties.AutoRefreshMS, lowerLimit);
							// ... and be sure to restrict the minimum supported timer value
							lowerLimit = Math.Max(lowerLimit, this.MinTimerValue);
						}
					}
					
					lowerLimit = GetMinimumTimerFrequency(node.Nodes, lowerLimit);
				}
			}
			return lowerLimit;
		}

		// for all TreeNodes check if the actual properties values are changed.
		// for the changed values update the TreeNode text or image.
		private void UpdateNodeProperties(TreeNodeCollection nodes, bool checkSubNodes)
		{
			if (nodes == null) return;

			foreach (TreeNode node in nodes)
			{
				WMIProperties wmiProperties = node.Tag as WMIProperties;
				if (wmiProperties != null)
				{
					// check for the next ChildNodes if their timer is elapsed
					// if yes. everywhere underneath the timer is automatically checked
					checkSubNodes |= wmiProperties.CheckTimer(timer1.Interval);
					
					// let's see if something had changed..
					UpdateNodeProperties(node.Nodes, checkSubNodes);
					
					// Hidden nodes skip the WMI query, which keeps collapsed branches cheap. Their
					// data then refreshes when they are next due and visible.
					if (checkSubNodes && node.IsVisible)
					{
						try
						{
							//Get the auto refresh nodes (set Icon and Text, don't return the values)
							ManagementObjectCollection colInstances = GetClassInstances(wmiProperties.NameSpace, wmiProperties.Name);

							// update
							if (wmiProperties != null) 
							{
								int Instance = 1;
								foreach (ManagementBaseObject MBO in colInstances)
								{
									// update the values for all values in the list
									foreach (WMIProperty wmiItem in wmiProperties)
									{
										// Entries are matched to WMI instances by the 1-based
										// position stored when the tree was built.
										if (wmiItem.InstanceIdx == Instance)
										{
											FillPropertyList(wmiItem.Entry.Name, MBO, wmiItem.InstanceIdx, wmiProperties);
										}
									}

									Instance++;
									MBO.Dispose();
								}
								colInstances.Dispose();

								node.ImageIndex				= wmiProperties.IconIndex;
								node.SelectedImageIndex			= wmiProperties.SelectedIconIndex;
								node.Text							= wmiProperties.TagName;
							}
						}
						catch (Exception ex)
						{
						}
					}
				}
			}
		}

		// set the correct language for all node texts
		private void UpdateNodesLanguage(TreeNodeCollection nodes)
		{
			if (nodes == null) return;

			foreach (TreeNode node in nodes)
			{
				UpdateNodesLanguage(node.Nodes);

				if (node.Tag != null)
				{
					WMIProperties wmiProperties = (WMIProperties)node.Tag;
					node.Text = wmiProperties.TagName;
				}

			}
		}

		// define the table columns for the different languages
		private void CreatePropertyDataTable()
		{
			// recreate the DataTable with new columns
			this.PropertyTable = new DataTable("Properties");

			DataColumn dataColumn = new DataColumn();

			// Column names are the localized captions, so rows must be written with the same
			// lngHwiName and lngHwiValue strings used here.
			dataColumn.DataType = System.Type.GetType("System.String");
			dataColumn.ColumnName = this.lngHwiName;
			PropertyTable.Columns.Add(dataColumn);

			dataColumn = new DataColumn();

			dataColumn.DataType = System.Type.GetType("System.String");
			dataColumn.ColumnName = this.lngHwiValue;
			PropertyTable.Columns.Add(dataColumn);
		}

		#region Export

		// scan all TreeNodes
		private HwInfoData RecurseData(string sName, TreeNodeCollection nodes, TreeNode datanode)
		{
			WMIProperties wmiProperties = null;

			// A null datanode is the root, which carries only children. Each child becomes a
			// nested HwInfoData named by its node text.
			HwInfoData returnFolders = new HwInfoData(sName);
			if (datanode != null)
			{
				wmiProperties = (WMIProperties)datanode.Tag;
				if (wmiProperties != null)
				{
					foreach (WMIProperty wmiItem in wmiProperties)
					{
						string Text = String.Empty;

						if (wmiItem.Entry.ValueList == null)
							Text += "(null)";
						else if (wmiItem.Entry.ValueList.Count == 0)
							Text += "(null)";
						else
						{
							foreach (string item in wmiItem.Entry.ValueList)
							{
								// A separator goes in before every value but the first. An empty
								// first value also suppresses the next separator.
								if (Text != String.Empty)
									Text += "; ";
								Text += item;
							}
						}

						returnFolders.Items.Add(new HwInfoData.HwInfoItem(wmiItem.Entry.Name, Text));
					}
				}
			}

			if (nodes != null && nodes.Count > 0)
			{
				try
				{
					foreach (TreeNode node in nodes)
						returnFolders.Nodes.Add(RecurseData(node.Text, node.Nodes, node));
				}
				catch (Exception ex)
				{
				}
			}
			return returnFolders;
		}
		#endregion // Export

     	#region Save result

		// save the actual HW info
		private void SelectExport(object[] args)
		{
			// check if the directory exists
			string exportFileName = Path.ChangeExtension(this.GetType().Assembly.Location, ".exp.xml");

			HwInfoData roots = RecurseData(InfoTree.Name, InfoTree.Nodes, null);
			try
			{
				roots.Save(exportFileName);
				SendInfo(Messages.HwiExpMsg, exportFileName);
			}
			catch (Exception ex)
			{
				SendInfo(Messages.HwiExpErr, exportFileName);
			}
		}

		// read the actual data again
		private void SelectRefresh(object[] args)
		{
			try
			{
				UpdateNodeProperties(InfoTree.Nodes, true);
				UpdateAfterSelect(InfoTree.SelectedNode);
			}
			catch (Exception ex)
			{
			}

		}

		// refresh Tree
		private void SelectReload(object[] args)
		{
			try
			{
				// for updating the HWInfo tree, it is necessary the re-initialize the WMI table.
				ExecuteServiceCommand();

				// and fill the HW info tree again.
				FillTree();
			}
			catch (Exception ex)
			{
			}
		}

		private void ExecuteServiceCommand()
		{
			ServiceController[] services = ServiceController.GetServices();
			foreach (ServiceController service in services)
			{
				// Matched by display name. Every service with that name receives custom command
				// 150.
				if (service.DisplayName == "LANDALIA Robot Control WMI Provider Service")
				{
					service.ExecuteCommand(150);
				}
				service.Dispose();
			}

			// Gives the provider service time to rebuild its data before FillTree queries it
			// again.
			Thread.Sleep(1000);
		}
		#endregion

		#endregion // Methods

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HWInfo));
			this.InfoTree = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// InfoTree
			// 
			this.InfoTree.Dock = System.Windows.Forms.DockStyle.Left;
			this.InfoTree.ImageList = this.imageList;
			this.InfoTree.Name = "InfoTree";
			this.InfoTree.Size = new System.Drawing.Size(121, 296);
			this.InfoTree.TabIndex = 4;
			this.InfoTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.InfoTree_AfterSelect);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.Color.LightGray;
			this.splitter1.Location = new System.Drawing.Point(121, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 296);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(124, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.Size = new System.Drawing.Size(260, 296);
			this.dataGrid1.TabIndex = 3;
			this.dataGrid1.SizeChanged += new System.EventHandler(this.dataGrid1_SizeChanged);
			// 
			// timer1
			// 
			this.timer1.Enabled = false;
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// HWInfo
			// 
			this.BackColor = System.Drawing.Color.LightGray;
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.InfoTree);
			this.Header = false;
			this.Name = "HWInfo";
			this.Size = new System.Drawing.Size(384, 296);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region event handler
		// update the datagrid and the splitter
		private void dataGrid1_SizeChanged(object sender, System.EventArgs e)
		{
			DataGrid aGrid = (DataGrid)sender;

			if (aGrid.Width == 0) return;

			// The available width is split evenly between the name and value columns.
			this.dataGrid1.PreferredColumnWidth = aGrid.Width / 2;
			this.dataGrid1.RowHeaderWidth = aGrid.Width / 2;
			this.dataGrid1.Invalidate(true);

			// update value data
			SelectRefresh(null);
		}

		public override void Show(object[] parameter)
		{
			//Refresh all values on show
			SelectReload(null);

			// Reloading happens before showing, so the view opens with fresh data.
			base.Parent.Width = 400;
			base.Show(parameter);
			
			// The timer is enabled unconditionally, even when no node requested auto refresh.
			timer1.Enabled = true;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			SetTimerValues(this.Visible);
		}

		private void SetTimerValues(bool needTimer)
		{
			if (needTimer)
			{
				int newMin = GetMinimumTimerFrequency(InfoTree.Nodes, 0);
				if (newMin != 0)
				{
					timer1.Interval = newMin;
					// Always true here, because newMin is nonzero in this branch.
					timer1.Enabled = (newMin != 0);
				}
				else
				{
					timer1.Enabled = false;
				}
			}
			else
			{
				timer1.Enabled = false;
			}
		}

		// called when the control get the focus
		protected override void OnGotFocus(EventArgs e)
		{
		}

		private void OnIncParam(object sender, IncrementEventArgs e)
		{
			// variable states updates have stopped
			// -> no updates necessary
			if (!this.Visible)
			{
			}
		}

		protected override void OnNewLanguage()
		{
			//Language has changed.
			base.OnNewLanguage ();
			
			//Retrieve the new plugin header text from the database. "HwiTitle" is the identifier for the plugins header strings in the language database
			Text = GetLanguageString("HwiTitle");

			lngHwiName = GetLanguageString("HwiName");
			lngHwiValue = GetLanguageString("HwiValue");	
			lngHwiEmpty = GetLanguageString("HwiEmpty");	

			// update propertie DataTable
			CreatePropertyDataTable();
	
			// update propertie DataTable
			UpdateNodesLanguage(InfoTree.Nodes);

			// update the properties
			SelectRefresh(null);
		}

		protected override bool IsInputKey(Keys key)
		{
            // Return and Tab stay in this control instead of moving focus.
            if(key == Keys.Return)
				return true;
			if(key == Keys.Tab)
				return true;

			return base.IsInputKey (key);
		}

		protected override void OnAccept()
		{
		}

		private void InfoTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			UpdateAfterSelect(InfoTree.SelectedNode);
		}

		// check for changed object data
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The timer stays off while the tree updates, so slow WMI queries cannot overlap
			// ticks. It restarts only while the control is visible.
			timer1.Enabled = false;
			if (this.Visible)
			{
				UpdateNodeProperties(InfoTree.Nodes, false);
				UpdateAfterSelect(InfoTree.SelectedNode);

				timer1.Enabled = true;
			}
		}

		#endregion

		#region DB and Messages
		public String GetLanguageString(string strDBKey)
		{
			// Without a model, the key itself serves as the display text.
			if (krcModel == null)
				return strDBKey;

			return krcModel.Language.GetLanguageString("HwInfo", strDBKey);
		}
		private String GetLanguageString(string strDBKey, string DBParam)
		{
			return GetLanguageString(strDBKey, new string[] {DBParam});
		}
		private String GetLanguageString(string strDBKey, string[] DBParams)
		{
			if (krcModel == null)
				return strDBKey;

			return krcModel.Language.GetLanguageString("HwInfo", strDBKey, DBParams);
		}
		private void SendInfo(Messages id, params string[] parameter) 
		{
			MessageData info = CreateInfo(id, parameter);
			// Assumes krcModel is set. Unlike GetLanguageString, there is no null check here.
			krcModel.Messages.Add(info);
		}
		private void SendInfo(string parameter) 
		{
			if (parameter != null)
				this.SendInfo(Messages.HwiExpMsg, parameter);
			else
				this.SendInfo(Messages.HwiExpMsg, "SendInfo: parameter = null");
		}
		private MessageData CreateInfo (Messages id, params string [] parameter) 
		{
			return krcModel.Messages.CreateMessage (MessageData.MessageTypes.Information, "HWI", (int)id, "HwInfo", id.ToString(), parameter);
		}
		#endregion
	}
}
