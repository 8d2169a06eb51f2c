using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;


using Siemens.Engineering;	// the TIA Portal Openness base namespace
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using Siemens.Engineering.Compiler;

using System.IO;



using System.Xml.Schema;
using System.Xml.Linq;

namespace tiaopenness
{
    public partial class CTIAOpenness:ITIAOpenness
    {
        public static string ExportPlcItem(dynamic exportItem, ExportOptions exportOption, string exportPath)
        {
            if ((!String.IsNullOrEmpty(exportPath)) && (exportItem is IEngineeringObject))
            {
                string _exportfullpath = String.Format(exportPath + "\\{0}.xml", exportItem.Name);

                if (System.IO.File.Exists(_exportfullpath)) System.IO.File.Delete(_exportfullpath);

                // Only blocks and controller data types go through the consistency check and colon
                // replacement; any other engineering object is exported under its plain name.
                if (exportItem is IBlock | exportItem is ControllerDatatype)
                {
                    try
                    {
                        string _exportfilepath = _exportfullpath;

                        // A colon at index 1 is the drive letter and is kept; only the last colon
                        // after it becomes an underscore, so "C:\out\A:B.xml" becomes
                        // "C:\out\A_B.xml"; an earlier file of that name is deleted too.
                        if (_exportfilepath.LastIndexOf(":") > 1)
                        {
                            _exportfilepath = _exportfilepath.Remove(_exportfilepath.LastIndexOf(":"),1).Insert(_exportfilepath.LastIndexOf(":"), "_");
                            if (System.IO.File.Exists(_exportfilepath)) System.IO.File.Delete(_exportfilepath);
                        }

                        // Blocks that are not consistent are not exported; they are recorded as
                        // faulty and the caller is told to compile first.
                        if (exportItem.IsConsistent == true)
                        {
                            exportItem.Export(_exportfilepath, exportOption);
                        }
                        else
                        {
                            // Faulty names are appended as "<Name>", so "FB1" and "DB2" accumulate
                            // to "<FB1><DB2>".
                            m_FaultyBlocks += "<" + exportItem.Name + ">";
                            return "Compile first. " + exportItem.Name;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing export is recorded as faulty too, as that list is all that
                        // ExportStation's caller sees, but the real error is returned.
                        m_FaultyBlocks += "<" + exportItem.Name + ">";
                        return e.Message + ": Export fail.";
                    }
                }
                else
                {
                    exportItem.Export(_exportfullpath, exportOption);
                }
                



                return "Export " + exportItem.Name + " in Folder " + exportPath;
            }
            else
            {
                // Null is checked first because a null item also fails the type test.
                if (exportItem == null) return "No export object.";
                if (String.IsNullOrEmpty(exportPath)) return "wrong export path.";
                if (!System.IO.Directory.Exists(exportPath)) return "wrong export path.";
                if ((!(exportItem is IEngineeringObject))) return "wrong object type. (only IEngineeringObject)";
            }
            return null;

        }
    }
}
