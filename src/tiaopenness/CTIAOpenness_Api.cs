/*
 * Drives a TIA Portal project through the Openness API for one station, chosen by controller name.
 * ExportStation empties a folder and exports that controller's program blocks, tag tables and data
 * types into it. CreateOpcEditorXml then parses a folder, normally the same one, into OPC editor
 * XML. The results sit in static strings that are read back through getter pairs, one for the text
 * and one for its length. The file also has an assembly resolver for the Openness DLLs and a
 * handler that answers portal confirmation prompts without a user.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.Compiler;

namespace tiaopenness
{
    public partial class CTIAOpenness : ITIAOpenness
    {
        /// <summary>
        /// These are static, so every instance in the process shares and overwrites the same
        /// results. m_TiaStarted is kept per instance, as each instance has its own portal.
        /// </summary>
        public static string m_ResultingXML = "";
        public static string m_FaultyBlocks = "";
        public static string m_unresolvabeleTypes = "";
        public static string m_unresolvableDatablocks = "";        
        public static string m_unresolvedSymbols = "";
        public static string m_LastTiaError = "";
        public bool m_TiaStarted = false;

        /// <summary>
        /// Returns 0 on success, even when no controller matches StationName, and 1 on any
        /// exception, including one thrown while clearing the folder.
        /// </summary>
        public int ExportStation(string StationName, string ExportPath)
        {
            


            try
            {
                // Only the folder's contents are deleted, so stale files from an earlier export
                // are not parsed with the new ones.
                ClearExportFolder(ExportPath);

                // The field is static, so it is reset here to keep GetFaultyBlockNames from
                // reporting a list from an earlier call.
                m_FaultyBlocks = "";

                foreach (Device device in m_Project.Devices)
                {
                    TiaPortalOpennessClassLibrary.ItemClass deviceClass = new TiaPortalOpennessClassLibrary.ItemClass();
                    deviceClass.ItemData = device;
                    // The test ignores case, so a subtype such as "Sinamics.G120" lowers to
                    // "sinamics.g120" and that device is skipped.
                    if ((device.Subtype.ToLowerInvariant().Contains("sinamics") == false))
                    {
                        
 
                        deviceClass.SubItem = TiaPortalOpennessClassLibrary.OpennessHelper.GetSubDeviceItemsFromDevice(device);

                        var target = TiaPortalOpennessClassLibrary.OpennessHelper.GetTarget(deviceClass.ItemData);
                        // The match uses the controller target's Name, not the device name, and
                        // the "PC.Rack" test is exact and case-sensitive. If several devices
                        // match, each one exports into the same folder.
                        if ((target is ControllerTarget) && (deviceClass.ItemData.Subtype != "PC.Rack") && ((target as ControllerTarget).Name == StationName))
                        {
                            ExportSystemFolder(target.ProgramblockFolder, ExportPath);
                            ExportSystemFolder(target.ControllerTagFolder, ExportPath);
                            ExportSystemFolder(target.ControllerDatatypeFolder, ExportPath);
                        }
                    }

                }

                return 0;
            }
            catch (Exception exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Picks the controller with the same tests as ExportStation. Returns 0 if no exception
        /// occurs, whatever the compiler reports, and 1 otherwise.
        /// </summary>
        public int CompileStation(string StationName)
        {
            

            try
            {

                foreach (Device device in m_Project.Devices)
                {
                    TiaPortalOpennessClassLibrary.ItemClass deviceClass = new TiaPortalOpennessClassLibrary.ItemClass();
                    deviceClass.ItemData = device;

                    if ((device.Subtype.ToLowerInvariant().Contains("sinamics") == false))
                    {


                        deviceClass.SubItem = TiaPortalOpennessClassLibrary.OpennessHelper.GetSubDeviceItemsFromDevice(device);

                        var target = TiaPortalOpennessClassLibrary.OpennessHelper.GetTarget(deviceClass.ItemData);
                        if ((target is ControllerTarget) && (deviceClass.ItemData.Subtype != "PC.Rack") && ((target as ControllerTarget).Name == StationName))
                        {
                                                                          
                            // The whole device is passed, not the target, and only software is
                            // compiled.
                            TiaPortalOpennessClassLibrary.OpennessHelper.CompileObject(device, CompilerOptions.Software, BuildOptions.None);
                        }
                    }

                }
                return 0;
            }
            catch (Exception exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// The return value is the XML length, so 0 means the parse failed or produced nothing.
        /// </summary>
        public int CreateOpcEditorXml(string ExportPath)
        {
            m_ResultingXML = "";

            try
            {
                CParseTiaXML parser = new CParseTiaXML();

                m_ResultingXML = parser.CreateOpcEditorXmlFromExportPath(ExportPath);

                // These copies happen only after a successful parse. After an exception they keep
                // the values from an earlier call.
                m_unresolvabeleTypes = parser.m_unresolvabeleTypes;
                m_unresolvableDatablocks = parser.m_unresolvableDatablocks;
                m_unresolvedSymbols = parser.m_unresolvedSymbols;
            }
            catch(Exception ex)
            {
                m_ResultingXML = "";
            }
    
            return m_ResultingXML.Length;
        }

        public string GetCreatedOpcEditorXml()
        {
            return m_ResultingXML;
        }


        /// <summary>
        /// Maps the simple name before the first comma to a DLL file name, so "Siemens.Engineering,
        /// Version=…" becomes "Siemens.Engineering.dll". Returns null when there is no comma or the
        /// file is absent, which leaves the load to fail in the normal way.
        /// </summary>
        public static System.Reflection.Assembly MyResolver(object sender, ResolveEventArgs args)
        {
            int commaIndex = args.Name.IndexOf(',');
            if (commaIndex == -1)
                return null;
            string siemensKeyValue = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Siemens\Automation\_InstalledSW\TIAP13\TIA_Opns").GetValue("Path").ToString();
            // Joined by plain concatenation, so this works only if the registry Path value ends
            // with a backslash.
            string dir = siemensKeyValue + @"PublicAPI\V13 SP1";
            string dllName = args.Name.Substring(0, commaIndex) + ".dll";
            string dllPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(dir, dllName));
            if (System.IO.File.Exists(dllPath))
                return System.Reflection.Assembly.LoadFrom(dllPath);

            return null;
        }

        /// <summary>
        /// Answers No to yes/no prompts and Ok to ok/cancel prompts. Prompts already handled, or
        /// with other choice types, are left untouched.
        /// </summary>
        private static void Confirmation_Event(object sender, ConfirmationEventArgs e)
        {
            if (!e.IsHandled)
            {
                if (e.Choices == ConfirmationChoices.YesNo)
                {
                    e.Result = ConfirmationResult.No;
                    e.IsHandled = true;
                }
                else if (e.Choices == ConfirmationChoices.OkCancel)
                {
                    e.Result = ConfirmationResult.Ok;
                    e.IsHandled = true;
                }
            }
        }

        private void Disposed_Event(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Works depth-first. Each subdirectory is emptied before Delete() because the
        /// non-recursive Delete throws on a non-empty directory. A missing folder makes GetFiles
        /// throw.
        /// </summary>
        private void ClearExportFolder(string FolderName)
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(FolderName);

            foreach (System.IO.FileInfo file in di.GetFiles())
            {
                file.Delete();
            }
            foreach (System.IO.DirectoryInfo subDirectory in di.GetDirectories())
            {
                ClearExportFolder(subDirectory.FullName);
                subDirectory.Delete();
            }
        }

        public string GetFaultyBlockNames()
        {
            return m_FaultyBlocks;
        }

        public int GetFaultyBlockNamesLength()
        {
            return m_FaultyBlocks.Length;
        }


        /// <summary>
        /// Holds what the last successful CreateOpcEditorXml copied from its parser.
        /// </summary>
        public string GetUnresovledTypes()
        {
            return m_unresolvabeleTypes;
        }

        public int GetUnresovledTypesLength()
        {

            return m_unresolvabeleTypes.Length;
        }

        public string GetUnresovledDatablocks()
        {
            return m_unresolvableDatablocks;
        }

        public int GetUnresovledDatablocksLength()
        {

            return m_unresolvableDatablocks.Length;
        }


        public string GetUnresovledSymbols()
        {
            return m_unresolvedSymbols;
        }

        public int GetUnresovledSymbolsLength()
        {

            return m_unresolvedSymbols.Length;
        }


        public string GetLastTiaError()
        {
            return m_LastTiaError;
        }

        public int GetLastTiaErrorLength()
        {

            return m_LastTiaError.Length;
        }
    }
}
