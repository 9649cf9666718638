// Stand-in for the HMI (operator panel program): its start and its window. The message list sits at
// the top, the plug-ins found beside Hmi.exe fill the middle as tabs, and the softkey bar with the
// language choice sits at the bottom.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Messages;
using BelneVel.PlugIn;

namespace BelneVel
{
	public class Hmi : Form
	{
		#region private member fields
		private ListBox messageList = new ListBox();
		private TabControl plugInTabs = new TabControl();
		private FlowLayoutPanel softkeyBar = new FlowLayoutPanel();
		private ComboBox languageChoice = new ComboBox();
		#endregion

		#region Start
		[STAThread]
		public static void Main()
		{
			string folder = Path.GetDirectoryName(typeof(Hmi).Assembly.Location);
			Model.Current = new Model();
			foreach (string texts in Directory.GetFiles(folder, "*.Texts.xml"))
				Model.Current.Language.Load(texts);
			Model.Current.Language.CurrentLanguage = "en";

			Hmi window = new Hmi();
			foreach (string library in Directory.GetFiles(folder, "*.dll"))
			{
				Type[] types;
				try
				{
					types = Assembly.LoadFrom(library).GetTypes();
				}
				catch (Exception)
				{
					// not an assembly that the HMI can load
					continue;
				}
				foreach (Type type in types)
				{
					PlugInPlacementAttribute placement = (PlugInPlacementAttribute)Attribute.GetCustomAttribute(type, typeof(PlugInPlacementAttribute));
					if (placement != null && type.IsSubclassOf(typeof(PlugInBase)))
						window.AddPlugIn((PlugInBase)Activator.CreateInstance(type, placement.DisplayMode, placement.CommandBarMode));
				}
			}
			window.OpenPlugIn();
			Application.Run(window);
		}
		#endregion

		#region Constructor
		public Hmi()
		{
			Text = "HMI";
			Size = new Size(640, 480);

			messageList.Dock = DockStyle.Top;
			messageList.Height = 80;
			foreach (MessageData message in Model.Current.Messages)
				Messages_MessageAdded(null, message);
			Model.Current.Messages.MessageAdded += new EventHandler<MessageData>(Messages_MessageAdded);

			plugInTabs.Dock = DockStyle.Fill;
			plugInTabs.SelectedIndexChanged += new EventHandler(PlugInTabs_SelectedIndexChanged);

			softkeyBar.Dock = DockStyle.Bottom;
			softkeyBar.Height = 32;
			languageChoice.DropDownStyle = ComboBoxStyle.DropDownList;
			languageChoice.Items.AddRange(Model.Current.Language.Languages);
			languageChoice.SelectedIndexChanged += new EventHandler(LanguageChoice_SelectedIndexChanged);

			Controls.Add(plugInTabs);
			Controls.Add(messageList);
			Controls.Add(softkeyBar);
		}
		#endregion

		#region Methods
		private void AddPlugIn(PlugInBase parPlugIn)
		{
			TabPage page = new TabPage(parPlugIn.Text);
			parPlugIn.Dock = DockStyle.Fill;
			parPlugIn.TextChanged += new EventHandler(PlugIn_TextChanged);
			page.Controls.Add(parPlugIn);
			plugInTabs.TabPages.Add(page);
		}

		/// <summary>
		/// Shows the softkeys of the selected plug-in and the language choice, then opens the plug-in.
		/// Choosing the current language again tells the plug-ins their texts.
		/// </summary>
		private void OpenPlugIn()
		{
			softkeyBar.Controls.Clear();
			if (plugInTabs.SelectedTab != null)
			{
				PlugInBase plugIn = (PlugInBase)plugInTabs.SelectedTab.Controls[0];
				foreach (CommandItem item in plugIn.CommandMap)
				{
					Button softkey = new Button();
					softkey.Text = item.Handler.Method.Name;
					softkey.AutoSize = true;
					softkey.Tag = item;
					softkey.Click += new EventHandler(Softkey_Click);
					softkeyBar.Controls.Add(softkey);
				}
			}
			softkeyBar.Controls.Add(languageChoice);
			languageChoice.SelectedItem = Model.Current.Language.CurrentLanguage;

			if (plugInTabs.SelectedTab != null)
				((PlugInBase)plugInTabs.SelectedTab.Controls[0]).Show(null);
		}
		#endregion

		#region event handler
		private void Messages_MessageAdded(object sender, MessageData parMessage)
		{
			messageList.Items.Add(parMessage.Type + " " + parMessage.Number + ": " + parMessage.Text);
		}

		private void PlugIn_TextChanged(object sender, EventArgs e)
		{
			Control plugIn = (Control)sender;
			plugIn.Parent.Text = plugIn.Text;
		}

		private void PlugInTabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			OpenPlugIn();
		}

		private void Softkey_Click(object sender, EventArgs e)
		{
			CommandItem item = (CommandItem)((Button)sender).Tag;
			((PlugInBase)plugInTabs.SelectedTab.Controls[0]).ExecuteCommand(item.Id);
		}

		private void LanguageChoice_SelectedIndexChanged(object sender, EventArgs e)
		{
			Model.Current.Language.CurrentLanguage = (string)languageChoice.SelectedItem;
		}
		#endregion
	}
}
