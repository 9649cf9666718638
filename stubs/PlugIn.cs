// Stand-in for the HMI's plug-in framework (BelneVel.PlugIn): the base class, placement attribute and
// enumerations that a plug-in of the operator panel program is built on.
using System;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
	#region Enumerations
	public enum DispPlacement
	{
		top,
	}

	public enum CmdBarMode
	{
		Normal,
	}

	public enum DispMode
	{
		tabbed,
	}
	#endregion

	/// <summary>
	/// Tells the HMI where and how it shows the plug-in.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInPlacementAttribute : Attribute
	{
		public PlugInPlacementAttribute(DispPlacement parPlacement)
		{
			Placement = parPlacement;
		}

		public DispPlacement Placement { get; private set; }
		public CmdBarMode CommandBarMode { get; set; }
		public DispMode DisplayMode { get; set; }
	}

	public class IncrementEventArgs : EventArgs
	{
	}

	/// <summary>
	/// A plug-in's control: it works on the model that the HMI made current and offers its softkeys
	/// through its command map.
	/// </summary>
	public class PlugInBase : UserControl
	{
		#region protected member fields
		protected Model krcModel;
		private CommandItem[] commandMap = new CommandItem[0];
		#endregion

		#region Constructor
		public PlugInBase(DispMode parDispMode, CmdBarMode parCommandBarMode)
		{
			krcModel = Model.Current;
			if (krcModel != null)
				krcModel.Language.LanguageChanged += new EventHandler(Language_Changed);
		}
		#endregion

		#region Properties
		public bool Header { get; set; }

		public CommandItem[] CommandMap
		{
			get { return commandMap; }
		}
		#endregion

		#region Methods
		protected void SetCommandMap(CommandItem[] parItems)
		{
			commandMap = parItems;
		}

		/// <summary>
		/// Runs the softkey with the given id, as the HMI's softkey bar does.
		/// </summary>
		public void ExecuteCommand(short parId)
		{
			foreach (CommandItem item in commandMap)
			{
				if (item.Id == parId)
					item.Handler(null);
			}
		}

		public virtual void Show(object[] parParameter)
		{
			Show();
		}

		protected virtual void OnNewLanguage()
		{
		}

		protected virtual void OnAccept()
		{
		}

		private void Language_Changed(object sender, EventArgs e)
		{
			OnNewLanguage();
		}
		#endregion
	}
}
