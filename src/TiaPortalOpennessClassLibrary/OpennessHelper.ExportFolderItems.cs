using System;
using System.IO;
using Siemens.Engineering;
using Siemens.Engineering.SW;
using Siemens.Engineering.Hmi.Communication;
using Siemens.Engineering.Hmi.Tag;
using Siemens.Engineering.Hmi.Cycle;
using Siemens.Engineering.Hmi.Globalization;
using Siemens.Engineering.Hmi.Screen;
using Siemens.Engineering.Hmi.RuntimeScripting;
using Siemens.Engineering.Hmi.TextGraphicList;

namespace TiaPortalOpennessClassLibrary
{
    public static partial class OpennessHelper
    {
        /// <summary>
        /// Export the selected system-folders or project-items
        /// </summary>
        public static string ExportFolderItems(dynamic exportFolder, ExportOptions exportOption, string exportPath)
        {
            // The folder is typed dynamic, so each "is" test below checks its runtime type, and
            // each collection property is looked up at runtime. An aggregation or the screen
            // overview is itself the collection. A missing export folder is reported below.
            if (exportFolder != null && Directory.Exists(exportPath))
            {
                // Only ArgumentOutOfRangeException is caught here. Any other exception thrown by
                // an export or a property lookup goes back to the caller instead of becoming a
                // message.
                try
                {
                    // if TagTable
                    if (exportFolder is ControllerTagSystemFolder || exportFolder is TagSystemFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.TagTables)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if Screen
                    else if (exportFolder is ScreenSystemFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.Screens)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if PLC-Program
                    else if (exportFolder is ProgramblockSystemFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.Blocks)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }

                    }
                    // if Software-container
                    else if (exportFolder is ExternalSourceSystemFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.ExternalSources)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }    
                    // if BlockTag
                    else if (exportFolder is ControllerDatatypeSystemFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.Datatypes)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if IO
                    else if (exportFolder is ConnectionAggregation)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if VBSource
                    else if (exportFolder is VBScriptSystemFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.VBScripts)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if UDTsTag
                    else if (exportFolder is ControllerDatatypeUserFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.Datatypes)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if ScreenTemplate
                    else if (exportFolder is ScreenTemplateSystemFolder || exportFolder is ScreenTemplateUserFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.ScreenTemplates)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if ScreenFolder
                    else if (exportFolder is ScreenOverview)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if TextList
                    else if (exportFolder is TextListAggregation)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if GraphicList
                    else if (exportFolder is GraphicListAggregation)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if Cycle
                    else if (exportFolder is CycleAggregation)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if Tag
                    else if (exportFolder is ControllerTagUserFolder || exportFolder is TagUserFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.TagTables)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if MultiLingualGraphic
                    else if (exportFolder is MultiLingualGraphicAggregation)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if ScreenType
                    else if (exportFolder is ScreenUserFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.Screens)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // if PLC-ProgramBlock
                    else if (exportFolder is ProgramblockUserFolder)
                    {
                        // Set the items in folder to item
                        foreach (dynamic item in exportFolder.Blocks)
                        {
                            // Export the item
                            OpennessHelper.ExportItem(item, exportOption, exportPath);
                        }
                    }
                    // A folder of a type that none of the branches above exports is not a success.
                    else
                    {
                        return "wrong systemfolder.";
                    }
                    // This message is returned whenever no caught exception occurs; an empty
                    // collection also gives it.
                    return "Export items in " + exportPath;
                }
                catch (ArgumentOutOfRangeException e)
                {
                    // The items that came before the failing one have already been exported. This
                    // does not undo them, so a failed run can leave a partial set of files at the
                    // path.
                    return e.Message + ": Export fail.";
                }
            }
			else
			{
                // The combined check has to come before the folder-only check. If the order were
                // swapped, the combined message would never be returned. Directory.Exists returns
                // false, without throwing, for a null or empty path.
                if (exportFolder == null && !Directory.Exists(exportPath))
                {
                    // Both inputs were rejected, so the caller gets one message covering the
                    // folder and the path.
                    return "wrong systemfolder and export path.";
                }
                else if (exportFolder == null)
                {
                    // Here the folder is null but the export path names an existing folder.
                    return "wrong systemfolder.";
                }
                else if (String.IsNullOrEmpty(exportPath) || !Directory.Exists(exportPath))
                {
                    // An empty or missing path is reported apart from the folder checks.
                    return "wrong exportpath.";
                }
            }
            // Callers should be ready for a null result as well as the message strings above.
            return null;
        }
    }
}
