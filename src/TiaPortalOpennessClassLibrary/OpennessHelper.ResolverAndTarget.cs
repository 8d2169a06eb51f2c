/*
 * Gives the program access to TIA Portal Openness: a resolver finds missing API assemblies in the
 * installation folder named in the registry, and a helper picks a device's controller or HMI
 * target. PathSearch must run before any Openness type is loaded for the resolver to help.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Siemens.Engineering;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.HW;

namespace TiaPortalOpennessClassLibrary
{
	public static partial class OpennessHelper
	{
		// registers a resolver that loads the Openness API assemblies from the TIA Portal installation
		public static void PathSearch()
		{
			// Each call adds another handler, and the runtime calls handlers only after its own
			// probing fails.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolver);
		}

		// finds the requested assembly in the Openness installation path read from the registry
		private static Assembly MyResolver(object sender, ResolveEventArgs args)
		{
			// A display name such as "Siemens.Engineering, Version=..." yields
			// "Siemens.Engineering.dll", and a name without a comma returns null.
			int commaIndex = args.Name.IndexOf(',');
			if (commaIndex == -1)
			{
				return null;
			}
			string dllName = args.Name.Substring(0, commaIndex) + ".dll";
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Siemens\\Automation\\_InstalledSW\\TIAP13\\TIA_Opns");
			if (registryKey == null)
			{
				registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Siemens\\Automation\\_InstalledSW\\TIAP13\\TIA_Opns");
			}
			if (registryKey == null || registryKey.GetValue("Path") == null)
			{
				registryKey?.Close();
				return null;
			}
			// The registry path is joined without a separator, so it must end in a backslash, and
			// the SP1 folder is used unchecked when V13 is absent.
			string apiPath = registryKey.GetValue("Path").ToString() + "PublicAPI\\V13";
			if (!Directory.Exists(apiPath))
			{
				apiPath = registryKey.GetValue("Path").ToString() + "PublicAPI\\V13 SP1";
			}
			registryKey.Close();
			string dllPath = Path.GetFullPath(Path.Combine(apiPath, dllName));
			if (File.Exists(dllPath))
			{
				return Assembly.LoadFrom(dllPath);
			}
			return null;
		}

		// returns the HMI or CPU target of a SIMATIC device
		public static object GetTarget(Device device)
		{
			// The first matching item in enumeration order wins, with null when no item is a
			// controller or HMI target.
			foreach (IDeviceItem deviceItem in device.DeviceItems)
			{
				ControllerTarget controllerTarget = deviceItem as ControllerTarget;
				if (controllerTarget != null)
				{
					return controllerTarget;
				}
				Siemens.Engineering.Hmi.HmiTarget hmiTarget = deviceItem as Siemens.Engineering.Hmi.HmiTarget;
				if (hmiTarget != null)
				{
					return hmiTarget;
				}
			}
			return null;
		}
	}
}
