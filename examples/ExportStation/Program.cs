/*
 * Drives one station of a project through the COM interface and prints each call's result. It
 * starts the portal, opens args[0], and exports station args[1] to folder args[2] both before and
 * after compiling it. It then builds the OPC editor XML from that folder and prints it with the
 * unresolved lists, then closes and disposes. Exit code 2 means a wrong argument count, 1 a
 * project that did not open, and 0 all other cases, whatever later calls return.
 */
using System;
using tiaopenness;

namespace ExportStation
{
    /// <summary>
    /// Does a COM caller's part: opens a project, exports one station before and after its
    /// compile, and turns the export into an OPC editor XML.
    /// Usage: ExportStation.exe ProjectFile StationName ExportFolder
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: ExportStation.exe ProjectFile StationName ExportFolder");
                return 2;
            }
            // CreateDirectory leaves an existing folder as it is, so a rerun with the same folder
            // does not fail here.
            System.IO.Directory.CreateDirectory(args[2]);
            ITIAOpenness tia = new CTIAOpenness();
            Console.WriteLine("StartTIA: " + tia.StartTIA(1));
            int opened = tia.OpenProject(args[0]);
            Console.WriteLine("OpenProject: " + opened);
            if (opened != 0)
            {
                Console.WriteLine("GetLastTiaError: " + tia.GetLastTiaError());
                // The portal started above is disposed on this early path too.
                tia.DisposeTIA();
                return 1;
            }
            Console.WriteLine("GetStationList: " + tia.GetStationList());
            Console.WriteLine("ExportStation: " + tia.ExportStation(args[1], args[2]));
            Console.WriteLine("GetFaultyBlockNames: " + tia.GetFaultyBlockNames());
            Console.WriteLine("CompileStation: " + tia.CompileStation(args[1]));
            Console.WriteLine("ExportStation: " + tia.ExportStation(args[1], args[2]));
            Console.WriteLine("GetFaultyBlockNames: " + tia.GetFaultyBlockNames());
            Console.WriteLine("CreateOpcEditorXml: " + tia.CreateOpcEditorXml(args[2]));
            Console.WriteLine(tia.GetCreatedOpcEditorXml());
            Console.WriteLine("GetUnresovledTypes: " + tia.GetUnresovledTypes());
            Console.WriteLine("GetUnresovledDatablocks: " + tia.GetUnresovledDatablocks());
            Console.WriteLine("GetUnresovledSymbols: " + tia.GetUnresovledSymbols());
            Console.WriteLine("CloseProject: " + tia.CloseProject());
            Console.WriteLine("DisposeTIA: " + tia.DisposeTIA());
            return 0;
        }
    }
}
