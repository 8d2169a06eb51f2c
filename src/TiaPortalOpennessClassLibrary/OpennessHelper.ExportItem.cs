using Siemens.Engineering;
using Siemens.Engineering.Hmi;
using Siemens.Engineering.Hmi.Screen;
using Siemens.Engineering.SW;
using System;
using System.IO;
using Siemens.Engineering.Hmi.RuntimeScripting;
using Siemens.Engineering.HW;
using System.Windows.Forms;
using Siemens.Engineering.Library;
using Siemens.Engineering.Library.Types;

namespace TiaPortalOpennessClassLibrary
{
    public static partial class OpennessHelper
    {
        /// <summary>
        /// export a TIA Openness item
        /// </summary>
        /// <param name="exportItem">a TIA Openness item</param>
        /// <param name="exportOption">export option</param>
        /// <param name="exportPath">a folder path</param>
        public static string ExportItem(object exportItem, ExportOptions exportOption, string exportPath)
        {
            // Export runs only when a path is given and the item is an engineering object; the
            // folder's existence is not checked on this path.
            if (string.IsNullOrEmpty(exportPath) == false && exportItem is IEngineeringObject)
            {
                string compileMessage = "Compile first. ";
                //set a xml file path
                string exportFileName = exportPath + "\\" + ((dynamic)exportItem).Name + ".xml";
                //Check if file with that name exists
                if (System.IO.File.Exists(exportFileName))
                {
                    do
                    {
                        // A new dialog is created on each pass, starting in the export folder.
                        SaveFileDialog saveFileDialog = new SaveFileDialog();

                        //Set filters for file extension and default file extension 
                        saveFileDialog.Filter = "xml- file (*.xml) | *.xml"; 

                        //Display saveFileDialog by calling ShowDialog method 
                        saveFileDialog.InitialDirectory = exportPath; 
                        DialogResult saveResult = saveFileDialog.ShowDialog();

                        //Get complete path of file
                        exportFileName = saveFileDialog.FileName;
                        saveFileDialog.Dispose();
                        // A cancelled dialog leaves no file name, so nothing is exported.
                        if (saveResult != DialogResult.OK)
                        { return "Export canceled."; }
                    }
                    while (System.IO.File.Exists(exportFileName));//防止有文件会异常
                    compileMessage = "Compile first.";
                }
                if (exportItem is IBlock || exportItem is ControllerDatatype)
                {
                    // Only blocks and PLC data types are checked; an inconsistent one is not
                    // exported and its name is returned after the compile hint.
                    if (((dynamic)exportItem).IsConsistent == true)
                    { ((dynamic)exportItem).Export(exportFileName, exportOption); }//用户程序块和PLC数据类型要先编译
                    else
                    { return compileMessage + ((dynamic)exportItem).Name; }
                }
                else{ ((dynamic)exportItem).Export(exportFileName, exportOption); }                

                return "Export " + ((dynamic)exportItem).Name + " in Folder " + exportPath;
            }

            // Reached only when the main branch was skipped, so these checks report why; the
            // Directory.Exists check matters only for messages here.
            if (exportItem == null)
            { return "No export object."; }
            if (String.IsNullOrEmpty(exportPath))
            { return "wrong export path."; }
            if (!Directory.Exists(exportPath))
            { return "wrong export path."; }
            if (!(exportItem is IEngineeringObject))
            { return "wrong object type. (only IEngineeringObject)"; }
            // Reached only if the path is non-empty, the folder exists and the item is an
            // engineering object, which the first branch already handles.
            return null;
        }
    }
}
