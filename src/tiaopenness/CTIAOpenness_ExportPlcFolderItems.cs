using System;
using System.IO; // this is important for FILE operations
using System.Xml; // this is important for XML files
using Siemens.Engineering; // this is important for TIA
using Siemens.Engineering.SW;
using Siemens.Engineering.Hmi.Screen;
using Siemens.Engineering.Hmi.Communication;
using Siemens.Engineering.Hmi.Tag;
using Siemens.Engineering.Hmi.Cycle;
using Siemens.Engineering.Hmi.RuntimeScripting;
using Siemens.Engineering.Hmi.TextGraphicList;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Siemens.Engineering.Hmi.Globalization;

namespace tiaopenness
{
    public partial class CTIAOpenness : ITIAOpenness
    {
        /// <summary>
        /// 将文件夹下的项目导出到一个路径
        /// </summary>
        /// <param name="exportFolder">系统文件夹或用户文件夹</param>
        /// <param name="exportOption">导出选项</param>
        /// <param name="exportPath">路径</param>
        /// <returns>导出结果信息</returns>
        public static string ExportPlcFolderItems(dynamic exportFolder,
            ExportOptions exportOption, string exportPath)
        {
            // A null folder or a missing export folder skips all export work and produces an error
            // text instead. The checks below it report which of the two is wrong.
            if (exportFolder != null && Directory.Exists(exportPath))
            {
                // Only ArgumentOutOfRangeException is turned into a result text. Any other
                // exception from the dynamic member access or from the export escapes to the
                // caller.
                try
                {
                    //PLC变量
                    if (exportFolder is ControllerTagSystemFolder ||
                        exportFolder is Siemens.Engineering.Hmi.Tag.TagSystemFolder)
                    {
                        // exportFolder is dynamic, so each member such as TagTables or Screens is
                        // looked up at run time. A member missing on the actual type throws
                        // RuntimeBinderException instead of failing to compile. An aggregation or
                        // the screen overview is itself the collection.
                        foreach (var item in exportFolder.TagTables)
                        {
                            // Each item is handed to ExportPlcItem with the same options and
                            // target path. No per-item result is collected here.
                            ExportPlcItem(item, exportOption, exportPath);
                        }
                    }
                    //HMI屏幕
                    else if (exportFolder is ScreenSystemFolder)
                    {
                        foreach (var item in exportFolder.Screens)
                        {
                            ExportPlcItem(item, exportOption, exportPath);
                        }
                    }
                    //PLC函数块
                    else if (exportFolder is ProgramblockSystemFolder)
                    {
                        // The top-level blocks are exported first, outside the nested catch. An
                        // error here reaches the outer handler and aborts the whole export.
                        foreach (var block in exportFolder.Blocks)
                        {
                            ExportPlcItem(block, exportOption, exportPath);
                        }
                        // Any failure while walking the user folders is swallowed here, so the
                        // blocks already exported at the top level still count and the method
                        // still returns the success text.
                        try
                        {
                            // Program blocks can sit in nested user folders. This walk covers the
                            // user folders directly below the system folder and their direct
                            // subfolders.
                            foreach (var folder in exportFolder.Folders)
                            {
                                // A block user folder that holds no blocks can throw when it is
                                // first accessed. Catching per folder lets the remaining folders
                                // still be exported.
                                try
                                {
                                    foreach (var block in folder.Blocks)
                                    {
                                        ExportPlcItem(block, exportOption, exportPath);
                                    }
                                    foreach (var subfolder in folder.Folders)
                                    {
                                        // Each second-level folder has its own catch, so one
                                        // failing subfolder does not stop its siblings. Anything
                                        // nested deeper than this second level is not visited.
                                        try
                                        {
                                            foreach (var block in subfolder.Blocks)
                                            {
                                                ExportPlcItem(block, exportOption, exportPath);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    //有一个BlockUserFolder，但是没有任何函数块，如果先访问会报错
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    //PLC外部源文件
                    else if (exportFolder is ExternalSourceSystemFolder)
                    {
                        foreach (var externalsource in exportFolder.ExternalSources)
                        {
                            ExportPlcItem(externalsource, exportOption, exportPath);
                        }
                    }
                    //PLC 类型
                    else if (exportFolder is ControllerDatatypeSystemFolder)
                    {
                        foreach (var datatype in exportFolder.Datatypes)
                        {
                            ExportPlcItem(datatype, exportOption, exportPath);
                        }
                    }
                    //HMI连接
                    else if (exportFolder is ConnectionAggregation)
                    {
                        foreach (var connection in exportFolder)
                        {
                            ExportPlcItem(connection, exportOption, exportPath);
                        }
                    }
                    //VBS脚本
                    else if (exportFolder is VBScriptSystemFolder)
                    {
                        foreach (var vbscript in exportFolder.VBScripts)
                        {
                            ExportPlcItem(vbscript, exportOption, exportPath);
                        }
                    }
                    //PLC用户数据类型
                    else if (exportFolder is Siemens.Engineering.SW.ControllerDatatypeUserFolder)
                    {
                        foreach (var datatype in exportFolder.Datatypes)
                        {
                            ExportPlcItem(datatype, exportOption, exportPath);
                        }
                    }
                    //HMI画面模版
                    else if (exportFolder is ScreenTemplateSystemFolder ||
                        exportFolder is ScreenTemplateUserFolder)
                    {
                        // System and user template folders share one branch because both are read
                        // through the same ScreenTemplates member.
                        foreach (var screen in exportFolder.ScreenTemplates)
                        {
                            ExportPlcItem(screen, exportOption, exportPath);
                        }
                    }
                    //HMI画面总览
                    else if (exportFolder is ScreenOverview)
                    {
                        foreach (var item in exportFolder)
                        {
                            ExportPlcItem(item, exportOption, exportPath);
                        }
                    }
                    //HMI文本列表
                    else if (exportFolder is TextListAggregation)
                    {
                        foreach (var textList in exportFolder)
                        {
                            ExportPlcItem(textList, exportOption, exportPath);
                        }
                    }
                    //HMI图形列表
                    else if (exportFolder is GraphicListAggregation)
                    {
                        foreach (var item in exportFolder)
                        {
                            ExportPlcItem(item, exportOption, exportPath);
                        }
                    }
                    //HMI采集周期
                    else if (exportFolder is CycleAggregation)
                    {
                        foreach (var cycle in exportFolder)
                        {
                            ExportPlcItem(cycle, exportOption, exportPath);
                        }
                    }
                    //变量用户文件夹
                    else if (exportFolder is Siemens.Engineering.SW.ControllerTagUserFolder ||
                        exportFolder is Siemens.Engineering.Hmi.Tag.TagUserFolder)
                    {
                        foreach (var tagTable in exportFolder.TagTables)
                        {
                            ExportPlcItem(tagTable, exportOption, exportPath);
                        }
                    }
                    //HMI多语言图形
                    else if (exportFolder is MultiLingualGraphicAggregation)
                    {
                        foreach (var graphic in exportFolder)
                        {
                            ExportPlcItem(graphic, exportOption, exportPath);
                        }
                    }
                    //HMI用户画面，注意，这个只是第一层
                    else if (exportFolder is ScreenUserFolder)
                    {
                        // Only the screens directly in this folder are exported. Screens in
                        // subfolders are not visited.
                        foreach (var screen in exportFolder.Screens)
                        {
                            ExportPlcItem(screen, exportOption, exportPath);
                        }
                    }
                    //PLC用户函数块，注意，这个只是第一层
                    else if (exportFolder is ProgramblockUserFolder)
                    {
                        // Only the blocks directly in this folder are exported, unlike the system
                        // folder branch, which also walks two levels of user folders.
                        foreach (var block in exportFolder.Blocks)
                        {
                            ExportPlcItem(block, exportOption, exportPath);
                        }
                    }
                    // A folder of a type that none of the branches above exports is not a success.
                    else
                    {
                        return "wrong systemfolder.";
                    }
                    // The returned text names the target path and does not say how many items were
                    // written. Empty folders also reach this line.
                    return "Export items in " + exportPath;
                }
                catch (ArgumentOutOfRangeException argEx)
                {
                    // The exception message is kept so the caller can see which item or index
                    // failed.
                    return argEx.Message + ": Export fail.";
                }
            }
            else if (exportFolder == null &&
                !Directory.Exists(exportPath))
            {
                // Reached when there is no folder and no folder exists at exportPath.
                return "wrong systemfolder and export path.";
            }
            else if (exportFolder == null)
            {
                // Reached when there is no folder but a folder does exist at exportPath.
                return "wrong systemfolder.";
            }
            else if (string.IsNullOrEmpty(exportPath) || !Directory.Exists(exportPath))
            {
                return "wrong exportpath.";
            }
            return null;
        }
    }
}
