/*
 * Walks a TIA Portal Openness folder tree and exports its contents under ExportPath.
 * ExportSystemFolder wraps a system folder in a UserFolder, chooses where its subfolders come
 * from, and hands it to ExportSubFolders, which recurses depth first. A folder is exported through
 * ExportPlcFolderItems only when none of its subfolders was walked without an exception, which
 * includes having no subfolders. Exceptions are swallowed and both methods return 0 whatever
 * happens.
 */
using System;
using Siemens.Engineering;
using TiaPortalOpennessClassLibrary;

namespace tiaopenness
{
    public partial class CTIAOpenness : ITIAOpenness
    {
        public int ExportSubFolders(UserFolder ParentFolder, string ExportPath)
        {
            // Set once any child folder is walked without throwing; if it stays false, this folder
            // is treated as a leaf and exported itself.
            bool SuccessfulReturn = false;

            //Export Tag Tables
            foreach (dynamic folderItem in ParentFolder.SubFolder)
            {
                try
                {
                    // Each child is wrapped the same way ExportSystemFolder wraps its root, so
                    // every level of the recursion sees the same UserFolder shape.
                    UserFolder uFolder = new UserFolder() { ItemData = folderItem };
                    uFolder.SubItem = OpennessHelper.Tagtables(OpennessHelper.GetSubItem(folderItem));
                    uFolder.SubFolder = OpennessHelper.Userfolder(folderItem);
                    ExportSubFolders(uFolder, ExportPath);
                    SuccessfulReturn = true;
                }
                catch (Exception)
                {
                    //Nothing to do
                }
            }


            // Example: a folder with two walkable subfolders exports nothing itself, only its
            // children do; an empty folder, or one whose every child threw, reaches this export.
            if (!SuccessfulReturn)
            {
                try
                {//It's a Tag table
                    // A failed export is ignored, so the caller's loop goes on with the remaining
                    // sibling folders.
                    ExportPlcFolderItems(ParentFolder.ItemData, ExportOptions.None, ExportPath);
                }
                catch (Exception)
                {
                    //Nothing to do
                }
            }
            return 0;
        }

        public int ExportSystemFolder(dynamic controllersysfolderTarget, string ExportPath)
        {
            // A null target exports nothing and still returns 0.
            if (controllersysfolderTarget != null)
            {
                UserFolder uFolder = new UserFolder() { ItemData = controllersysfolderTarget };

                uFolder.SubItem = OpennessHelper.Tagtables(OpennessHelper.GetSubItem(controllersysfolderTarget));

                // For these HMI and external source types nothing is exported at all.
                if (controllersysfolderTarget is Siemens.Engineering.SW.ExternalSourceSystemFolder ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.Communication.ConnectionAggregation ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.Cycle.CycleAggregation ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.TextGraphicList.GraphicListAggregation ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.TextGraphicList.TextListAggregation ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.Screen.ScreenGlobalElements ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.Screen.ScreenOverview ||
                   controllersysfolderTarget is Siemens.Engineering.Hmi.Globalization.MultiLingualGraphicAggregation)
                {
                }
                else if (controllersysfolderTarget is Siemens.Engineering.HW.ControllerTarget)
                {
                    // For a controller target, subfolders are read from its Elements rather than
                    // from the target itself.
                    uFolder.SubFolder = OpennessHelper.Userfolder(controllersysfolderTarget.Elements);
                    ExportSubFolders(uFolder, ExportPath);
                }
                else
                {
                    uFolder.SubFolder = OpennessHelper.Userfolder(controllersysfolderTarget);
                    ExportSubFolders(uFolder, ExportPath);
                }
            }

            return 0;
        }

    }
}
