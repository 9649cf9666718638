/*
 * Checks the HWInfo plug-in against a machine file that the System.Management and
 * System.ServiceProcess stubs read in place of WMI and the service list. Start writes that file
 * and points the STUB_MACHINE variable at it, and ChangeMachine edits it during a test. The stubs
 * read the file again on every query, so a later refresh, reload or timer tick sees the edit.
 * xUnit makes a new instance for each test and calls Dispose afterwards, which closes the form and
 * deletes the file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BelneVel.HWInfoPlugIn;
using BelneVel.KRCModel;
using BelneVel.PlugIn;
using Xunit;

namespace BelneVel.HWInfoPlugIn.Tests
{
	/// <summary>
	/// Each test writes its own machine file, makes a model current and shows HWInfo in a form, as
	/// the HMI does.
	/// </summary>
	public class HWInfoTests : IDisposable
	{
		#region Machine
		/// <summary>
		/// {0} is the cabinet name and {1} the LED status; the UInt8 array becomes a byte array,
		/// which the tests expect shown as "0; 48".
		/// </summary>
		private const string ControlHardware = "<ControlHardware><Name>{0}</Name><LEDStatus>{1}</LEDStatus>"
			+ "<MacAddress Array='UInt8'><Item>0</Item><Item>48</Item></MacAddress></ControlHardware>";

		/// <summary>
		/// {0} takes the control hardware element or nothing; the stub matches namespace paths
		/// ignoring case, so 'ROOT\CIMV2' still answers the default root\cimv2 scope.
		/// </summary>
		private const string Machine = @"<Machine><Namespace Path='root\BelneVel'>{0}</Namespace>
			<Namespace Path='ROOT\CIMV2'>
				<Win32_ComputerSystem><Name>PANEL-PC</Name></Win32_ComputerSystem>
				<Win32_Processor><Name>CPU</Name></Win32_Processor>
				<Win32_DiskDrive><Model>Data SSD</Model><Index>1</Index></Win32_DiskDrive>
				<Win32_DiskDrive><Model>System SSD</Model><Index>0</Index></Win32_DiskDrive>
				<Win32_LogicalDisk><Name>C:</Name></Win32_LogicalDisk>
				<Win32_NetworkAdapterConfiguration><Description>Ethernet</Description>
					<IPAddress Array='Object'><Item>192.0.2.10</Item><Item>fe80::10</Item></IPAddress>
					<DNSDomainSuffixSearchOrder Array='Object' Null='true'/><DNSHostName Null='true'/>
				</Win32_NetworkAdapterConfiguration>
			</Namespace>
			<Service DisplayName='LANDALIA Robot Control WMI Provider Service'/></Machine>";
		#endregion

		#region private member fields
		/// <summary>
		/// GetTempFileName already creates an empty file; each Start overwrites it, and Dispose
		/// deletes it even in the settings test, which never calls Start.
		/// </summary>
		private string machineFile = Path.GetTempFileName();
		/// <summary>
		/// The texts file is read from this folder, and the export is expected to land here.
		/// </summary>
		private string folder = Path.GetDirectoryName(typeof(HWInfo).Assembly.Location);
		private Form form = new Form();
		private HWInfo plugIn;
		private TreeView tree;
		private DataGrid grid;
		#endregion

		#region Helpers
		private void Start(string parName, int parLEDStatus)
		{
			// A null name leaves the whole ControlHardware element out, which is different from
			// giving a name that is not known.
			string controlHardware = parName == null ? "" : string.Format(ControlHardware, parName, parLEDStatus);
			File.WriteAllText(machineFile, string.Format(Machine, controlHardware));
			// The file and the variable must be in place before HWInfo is built, because the tree
			// is checked straight after Start with no further call.
			Environment.SetEnvironmentVariable("STUB_MACHINE", machineFile);
			// A fresh model per test, made before the plug-in, because PlugInBase takes
			// Model.Current and subscribes to its LanguageChanged event. No language is set here,
			// so every text lookup returns its key, e.g. "HwiCabinet".
			Model.Current = new Model();
			Model.Current.Language.Load(Path.Combine(folder, "HwInfo.Texts.xml"));
			plugIn = new HWInfo(DispMode.tabbed, CmdBarMode.Normal);
			// Single throws unless the plug-in has exactly one TreeView and one DataGrid among its
			// direct child controls.
			tree = plugIn.Controls.OfType<TreeView>().Single();
			grid = plugIn.Controls.OfType<DataGrid>().Single();
			plugIn.Dock = DockStyle.Fill;
			form.Controls.Add(plugIn);
			form.Show();
			Application.DoEvents();
		}

		private void ChangeMachine(string parOld, string parNew)
		{
			// Replaces every match in the whole file, not only the first one.
			File.WriteAllText(machineFile, File.ReadAllText(machineFile).Replace(parOld, parNew));
		}

		private static string[] Texts(TreeNodeCollection parNodes)
		{
			return parNodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
		}

		private string[] GridRows()
		{
			// The cast of a null DataSource gives null, and Rows then throws; call this only while
			// a node that has properties is selected.
			DataTable table = (DataTable)grid.DataSource;
			return table.Rows.Cast<DataRow>().Select(row => row[0] + "=" + row[1]).ToArray();
		}

		public void Dispose()
		{
			form.Dispose();
			File.Delete(machineFile);
		}
		#endregion

		[Fact]
		public void HardwareTreeFollowsTheSectionOfTheControlHardware()
		{
			Start("DemoCabinet", 18);

			Assert.Equal(new[] { "HwiCabinet", "HwiPC" }, Texts(tree.Nodes));
			TreeNode controlHardware = tree.Nodes[0].Nodes.Cast<TreeNode>().Single();
			Assert.Equal("DemoCabinet", controlHardware.Text);
			// Status 18 is expected back as image index 18, but status 99 is expected as 14 in the
			// auto refresh test.
			Assert.Equal(18, controlHardware.ImageIndex);
			TreeNodeCollection pc = tree.Nodes[1].Nodes;
			// The file lists "Data SSD" first; the test expects "System SSD" first.
			Assert.Equal(new[] { "System SSD", "Data SSD", "CPU", "Ethernet", "HwiNoTape" }, Texts(pc));
			// The single logical disk is expected under each of the two drives.
			Assert.Equal(new[] { "C:" }, Texts(pc[0].Nodes));
			Assert.Equal(new[] { "C:" }, Texts(pc[1].Nodes));
			Assert.Equal(10, pc[0].ImageIndex);
			Assert.Equal(11, pc[0].SelectedImageIndex);
		}

		[Theory]
		[InlineData(null)]
		[InlineData("None")]
		public void UnknownHardwareShowsTheDefaultSectionAndTellsIt(string parName)
		{
			Start(parName, 16);

			Assert.Equal(new[] { "HwiPC" }, Texts(tree.Nodes));
			Assert.Equal(new[] { "PANEL-PC" }, Texts(tree.Nodes[0].Nodes));
			// Both cases are expected to drop the cabinet section, show the computer name under
			// the PC node and add message HwiWmiErr with number 3.
			Assert.Contains(Model.Current.Messages, message => message.Key == "HwiWmiErr" && message.Number == 3);
		}

		[Fact]
		public void SelectedNodeFillsThePropertyGrid()
		{
			Start("DemoCabinet", 16);
			Model.Current.Language.CurrentLanguage = "en";

			// Index 3 is Ethernet in the order checked in the hardware tree test.
			tree.SelectedNode = tree.Nodes[1].Nodes[3];
			Assert.Equal("Ethernet", grid.CaptionText);
			// An object array is expected joined with "; ", and Null='true' is expected as
			// "(null)".
			Assert.Equal(new[] { "Description=Ethernet", "IPAddress=192.0.2.10; fe80::10", "DNSDomainSuffixSearchOrder=(null)", "DNSHostName=(null)" }, GridRows());

			tree.SelectedNode = tree.Nodes[0].Nodes[0];
			// SerialNumber does not appear in the machine file, yet it is expected as "?".
			Assert.Equal(new[] { "Name=DemoCabinet", "LEDStatus=16", "MacAddress=0; 48", "SerialNumber=?" }, GridRows());

			tree.SelectedNode = tree.Nodes[0];
			Assert.Null(grid.DataSource);
			Assert.Equal("(no properties)", grid.CaptionText);
		}

		[Fact]
		public void ExportWritesTheTreeBesideThePlugIn()
		{
			Start("DemoCabinet", 16);
			Model.Current.Language.CurrentLanguage = "en";
			string exportFile = Path.Combine(folder, "HWInfo.exp.xml");
			// Deleting the file first makes the load below prove that this run wrote it.
			File.Delete(exportFile);

			plugIn.ExecuteCommand((short)HWInfo.SK.SelectExport);

			XmlDocument export = new XmlDocument();
			export.Load(exportFile);
			XmlNode controlHardware = export.SelectSingleNode("/ArrayOfHWInfoProperties/Property[@Name='Control cabinet']/Property[@Name='DemoCabinet']");
			Assert.Equal("0; 48", controlHardware.SelectSingleNode("Values[Name='MacAddress']/Value").InnerText);
			Assert.NotNull(export.SelectSingleNode("/ArrayOfHWInfoProperties/Property[@Name='Control PC']/Property[@Name='System SSD']/Property[@Name='C:']"));
			Assert.Contains(Model.Current.Messages, message => message.Key == "HwiExpMsg" && message.Text == "Hardware info exported to " + exportFile);

			// A folder in the file's place cannot be written: the export tells so.
			File.Delete(exportFile);
			// A directory under the file's name makes the write fail; the finally removes it even
			// if ExecuteCommand throws.
			Directory.CreateDirectory(exportFile);
			try
			{
				plugIn.ExecuteCommand((short)HWInfo.SK.SelectExport);
			}
			finally
			{
				Directory.Delete(exportFile);
			}
			Assert.Contains(Model.Current.Messages, message => message.Key == "HwiExpErr");
		}

		[Fact]
		public void RefreshUpdatesVisibleNodesAndTheGrid()
		{
			Start("DemoCabinet", 16);
			Model.Current.Language.CurrentLanguage = "en";
			// Expanding makes the cabinet node visible; the PC section stays collapsed.
			tree.Nodes[0].Expand();
			tree.SelectedNode = tree.Nodes[0].Nodes[0];
			ChangeMachine("DemoCabinet", "Renamed");
			ChangeMachine("<LEDStatus>16", "<LEDStatus>20");
			ChangeMachine("System SSD", "New SSD");

			plugIn.ExecuteCommand((short)HWInfo.SK.SelectRefresh);

			Assert.Equal("Renamed", tree.Nodes[0].Nodes[0].Text);
			Assert.Equal(20, tree.Nodes[0].Nodes[0].ImageIndex);
			Assert.Equal(new[] { "Name=Renamed", "LEDStatus=20", "MacAddress=0; 48", "SerialNumber=?" }, GridRows());
			// The drive lies in the collapsed section, so its old name is expected to stay after
			// the refresh.
			Assert.Equal("System SSD", tree.Nodes[1].Nodes[0].Text);
		}

		[Fact]
		public void ReloadTellsTheProviderServiceAndRebuildsTheTree()
		{
			Start("DemoCabinet", 16);
			// This inserts "CPU 2" in front of the existing processor, yet the tree is expected to
			// list "CPU" first.
			ChangeMachine("<Win32_Processor>", "<Win32_Processor><Name>CPU 2</Name></Win32_Processor><Win32_Processor>");
			TextWriter standardError = Console.Error;
			StringWriter error = new StringWriter();
			// The stub's ServiceController.ExecuteCommand writes to Console.Error; restoring it in
			// finally keeps later output out of this writer.
			Console.SetError(error);
			try
			{
				plugIn.ExecuteCommand((short)HWInfo.SK.SelectReload);
			}
			finally
			{
				Console.SetError(standardError);
			}

			Assert.Equal("LANDALIA Robot Control WMI Provider Service: custom command 150" + Environment.NewLine, error.ToString());
			Assert.Equal(new[] { "System SSD", "Data SSD", "CPU", "CPU 2", "Ethernet", "HwiNoTape" }, Texts(tree.Nodes[1].Nodes));
		}

		[Fact]
		public void AutoRefreshTakesTheNewStatusIntoTheIcon()
		{
			Start("DemoCabinet", 16);
			tree.Nodes[0].Expand();
			TreeNode controlHardware = tree.Nodes[0].Nodes[0];
			ChangeMachine("<LEDStatus>16", "<LEDStatus>99");

			DateTime end = DateTime.Now.AddSeconds(10);
			// No command is run here. The loop pumps messages every 50 ms for up to 10 seconds so
			// that a timer can fire, and it stops early once the icon changes; the assert then
			// reports a timeout.
			while (controlHardware.ImageIndex != 14 && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.Equal(14, controlHardware.ImageIndex);
		}

		[Fact]
		public void NewLanguageChangesTextsAndGridColumns()
		{
			Start("DemoCabinet", 16);
			Model.Current.Language.CurrentLanguage = "en";
			tree.SelectedNode = tree.Nodes[0].Nodes[0];

			// Setting the language raises LanguageChanged, which reaches the plug-in through
			// OnNewLanguage. The column names are expected in German, while the values stay
			// unchanged.
			Model.Current.Language.CurrentLanguage = "de";

			Assert.Equal("Hardware-Info", plugIn.Text);
			Assert.Equal(new[] { "Steuerschrank", "Steuerungs-PC" }, Texts(tree.Nodes));
			Assert.Equal("Bandlaufwerk (keines)", tree.Nodes[1].Nodes[4].Text);
			DataTable table = (DataTable)grid.DataSource;
			Assert.Equal(new[] { "Name", "Wert" }, table.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
			Assert.Equal("Name=DemoCabinet", GridRows()[0]);
			tree.SelectedNode = tree.Nodes[0];
			Assert.Equal("(keine Eigenschaften)", grid.CaptionText);
		}

		[Fact]
		public void SettingsFallBackAndTheTimerCountsWholeSeconds()
		{
			XmlDocument settings = new XmlDocument();
			settings.LoadXml("<Class Name='Win32_Fan' Icon='Fan' Tag='$Speed' AutoRefresh='5' />");
			// No parent is given here; the unknown icon name is expected to give index 0, and
			// OrderValue is expected to fall back to the class name.
			WMIProperties properties = new WMIProperties(null, settings.DocumentElement);

			Assert.Equal(0, properties.IconIndex);
			Assert.Equal("$Speed", properties.TagName);
			Assert.Equal("Win32_Fan", properties.OrderValue);
			// Only the third call is expected to return true. If 2500 ms counts as 2 whole
			// seconds, the count runs 2, 4, 6, and 6 reaches 5. The count then starts again, so
			// the fourth call is false. Counting in milliseconds would already reach 5000 on the
			// second call.
			Assert.Equal(new[] { false, false, true, false }, new[] { properties.CheckTimer(2500), properties.CheckTimer(2500), properties.CheckTimer(2500), properties.CheckTimer(2500) });
		}
	}
}
