// Stand-in for the HMI's model (BelneVel.KRCModel): the current model with its language database,
// its message list for the HMI's message window, and the softkey command items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using BelneVel.KRCModel.Messages;

namespace BelneVel.KRCModel
{
	/// <summary>
	/// The model that the HMI makes current at its start; plug-ins take it on construction.
	/// </summary>
	public class Model
	{
		public static Model Current;

		public Model()
		{
			Language = new LanguageDatabase();
			Messages = new MessageList(Language);
		}

		public LanguageDatabase Language { get; private set; }
		public MessageList Messages { get; private set; }
	}

	/// <summary>
	/// Texts by module and key, one per language, read from XML files:
	/// &lt;Texts&gt;&lt;Module Name="..."&gt;&lt;Text Key="..." en="..." de="..."/&gt;&lt;/Module&gt;&lt;/Texts&gt;
	/// </summary>
	public class LanguageDatabase
	{
		#region private member fields
		private Dictionary<string, XmlElement> texts = new Dictionary<string, XmlElement>();
		private List<string> languages = new List<string>();
		private string currentLanguage;
		#endregion

		public event EventHandler LanguageChanged;

		#region Properties
		public string[] Languages
		{
			get { return languages.ToArray(); }
		}

		/// <summary>
		/// Setting it raises LanguageChanged, so the plug-ins read their texts again.
		/// </summary>
		public string CurrentLanguage
		{
			get { return currentLanguage; }
			set
			{
				currentLanguage = value;
				if (LanguageChanged != null)
					LanguageChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Methods
		public void Load(string parFileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(parFileName);
			foreach (XmlElement text in doc.SelectNodes("/Texts/Module/Text"))
			{
				texts[((XmlElement)text.ParentNode).GetAttribute("Name") + "/" + text.GetAttribute("Key")] = text;
				foreach (XmlAttribute language in text.Attributes)
				{
					if (language.Name != "Key" && !languages.Contains(language.Name))
						languages.Add(language.Name);
				}
			}
		}

		/// <summary>
		/// Returns the key itself when the text is missing in the current language.
		/// </summary>
		public string GetLanguageString(string parModule, string parKey)
		{
			XmlElement text;
			if (currentLanguage == null || !texts.TryGetValue(parModule + "/" + parKey, out text) || !text.HasAttribute(currentLanguage))
				return parKey;
			return text.GetAttribute(currentLanguage);
		}

		/// <summary>
		/// Puts the parameters in for %1, %2, ... (the last first, so %1 does not match in %10).
		/// </summary>
		public string GetLanguageString(string parModule, string parKey, string[] parParameters)
		{
			string text = GetLanguageString(parModule, parKey);
			for (int i = parParameters.Length; i > 0; i--)
				text = text.Replace("%" + i, parParameters[i - 1]);
			return text;
		}
		#endregion
	}
}

namespace BelneVel.KRCModel.Messages
{
	public class MessageData
	{
		public enum MessageTypes
		{
			Information,
		}

		public MessageData(MessageTypes parType, string parSource, int parNumber, string parModule, string parKey, string parText)
		{
			Type = parType;
			Source = parSource;
			Number = parNumber;
			Module = parModule;
			Key = parKey;
			Text = parText;
		}

		#region Properties
		public MessageTypes Type { get; private set; }
		public string Source { get; private set; }
		public int Number { get; private set; }
		public string Module { get; private set; }
		public string Key { get; private set; }
		public string Text { get; private set; }
		#endregion
	}

	/// <summary>
	/// The messages in the order they were added; MessageAdded tells the HMI's message window.
	/// </summary>
	public class MessageList : IEnumerable<MessageData>
	{
		private LanguageDatabase language;
		private List<MessageData> messages = new List<MessageData>();

		public event EventHandler<MessageData> MessageAdded;

		public MessageList(LanguageDatabase parLanguage)
		{
			language = parLanguage;
		}

		#region Methods
		public MessageData CreateMessage(MessageData.MessageTypes parType, string parSource, int parNumber, string parModule, string parKey, string[] parParameters)
		{
			return new MessageData(parType, parSource, parNumber, parModule, parKey, language.GetLanguageString(parModule, parKey, parParameters));
		}

		public void Add(MessageData parMessage)
		{
			messages.Add(parMessage);
			if (MessageAdded != null)
				MessageAdded(this, parMessage);
		}

		public IEnumerator<MessageData> GetEnumerator()
		{
			return messages.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return messages.GetEnumerator();
		}
		#endregion
	}
}

namespace BelneVel.KRCModel.Commands
{
	/// <summary>
	/// One softkey of a plug-in: its id and the method it runs.
	/// </summary>
	public class CommandItem
	{
		public delegate void CommandDelegate(object[] args);

		public CommandItem(short parId, CommandDelegate parHandler)
		{
			Id = parId;
			Handler = parHandler;
		}

		public short Id { get; private set; }
		public CommandDelegate Handler { get; private set; }
	}
}
