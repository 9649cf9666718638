// Stand-in for Windows services (System.ServiceProcess), whose Mono build throws
// NotImplementedException: the services are those that the machine file lists (see Management.cs).
using System;
using System.Collections.Generic;
using System.Management;
using System.Xml;

namespace System.ServiceProcess
{
	public class ServiceController : ComponentModel.Component
	{
		private ServiceController(string parDisplayName)
		{
			DisplayName = parDisplayName;
		}

		public string DisplayName { get; private set; }

		public static ServiceController[] GetServices()
		{
			List<ServiceController> services = new List<ServiceController>();
			foreach (XmlElement service in MachineFile.Load().DocumentElement.SelectNodes("Service"))
				services.Add(new ServiceController(service.GetAttribute("DisplayName")));
			return services.ToArray();
		}

		/// <summary>
		/// A real provider service would rebuild its WMI data here; the stand-in's data is the
		/// machine file, so it only tells that the command arrived.
		/// </summary>
		public void ExecuteCommand(int parCommand)
		{
			Console.Error.WriteLine(DisplayName + ": custom command " + parCommand);
		}
	}
}
