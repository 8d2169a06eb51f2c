/*
 * Walks a TIA Portal Openness project tree through dynamic calls and builds a tree of UserFolder
 * nodes from it. Userfolder asks GetSubFolder for the folders below an item, and recurses into
 * each one. For each folder it also asks GetSubItem for the folder's contents, and Tagtables wraps
 * that content one level deep. GetSubFolder and GetSubItem choose a child property by testing the
 * item's runtime type in a fixed order and return null when no test matches. Tagtables turns a
 * null into an empty collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Siemens.Engineering; //NEEDED REFERENCE
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using Siemens.Engineering.Hmi.Tag;
using Siemens.Engineering.Hmi;
using Siemens.Engineering.Hmi.Screen;
using Siemens.Engineering.Library;
using Siemens.Engineering.Library.MasterCopies;
using Siemens.Engineering.Library.Types;


namespace TiaPortalOpennessClassLibrary
{
    public static partial class OpennessHelper
    {
        


        #region Userfolder

        /// <summary>
        /// Open User folder
        /// </summary>
        /// <param name="itemuserfolder">Siemens.Engineering.HW.DeviceUserFolderComposition or Siemens.Engineering.DeviceUserFolderAggregation </param>
        /// <returns>Collection(OpennessHelper.UserFolder)</returns>
        public static Collection<UserFolder> Userfolder(dynamic itemuserfolder)
        {
            // A new collection is built on each call, so each level of the resulting tree holds
            // its own list. An item whose folder container is empty yields an empty collection.
            Collection<UserFolder> folders = new Collection<UserFolder>();

            // Each folder that GetSubFolder returns is visited once, and the recursion ends at a
            // folder with no subfolders.
            foreach (var item in GetSubFolder(itemuserfolder))
            {
                UserFolder subitem = new UserFolder();
                // The node keeps the raw Openness object, so callers can read any property from it
                // later.
                subitem.ItemData = item;
                // The contents are wrapped flat and are not walked further. For example, with a
                // TagUserFolder, GetSubItem returns its TagTables. Tagtables then makes one node
                // per table with only ItemData set, and the tags inside each table are not read
                // here.
                subitem.SubItem = Tagtables(GetSubItem(item));
                // This recursion builds the subfolder branch. For a TagUserFolder, GetSubFolder
                // returns item.Folders, and each of those folders goes through this same loop.
                subitem.SubFolder = Userfolder(item);
                folders.Add(subitem);
            }
            return folders;
        }


      

        /// <summary>
        /// Open TagTables
        /// </summary>
        /// <param name="tagtabelefolder">Siemens.Engineering.Hmi.Tag.TagSystemFolder or Siemens.Engineering.Hmi.Tag.TagUserFolder </param>
        /// <returns>Collection(OpennessHelper.UserFolder)</returns>
        public static Collection<UserFolder> Tagtables(dynamic tagtabelefolder)
        {
            Collection<UserFolder> items = new Collection<UserFolder>();
            // A null input, for example from a type that GetSubItem does not match, gives an empty
            // collection instead of failing in the foreach.
            if (tagtabelefolder != null)
            {
                // The input is enumerated dynamically, so any enumerable container is accepted,
                // not just tag tables. Each element becomes a leaf node with only ItemData
                // assigned.
                foreach (var item in tagtabelefolder)
                {
                    UserFolder subitem = new UserFolder();
                    subitem.ItemData = item;
                    items.Add(subitem);
                }
            }
            return items;
        }

        #endregion

        #region GetSubFolder

        /// <summary>
        /// Lists the folders directly below a folder, a device item or a folder aggregation
        /// </summary>
        /// <param name="item">Siemens.Engineering.DeviceUserFolderAggregation, a device item or its Elements, or a system or user folder </param>
        /// <returns>Container of the subfolders, or null for any other type</returns>
        public static object GetSubFolder(dynamic item)
        {
            // As in GetSubItem, the result stays null for a null input and for any type that no
            // branch matches, so a walk over it stops there.
            object subfolder = null;
            if (item != null)
            {
                // Aggregations are themselves the collection of folders or device items, so the
                // caller enumerates the item directly.
                if (item is Siemens.Engineering.DeviceUserFolderAggregation || item is Siemens.Engineering.HW.DeviceItemAggregation)
                {
                    // These are already the folder collection, so the item itself is returned.
                    subfolder = item;
                }
                else if (item is Siemens.Engineering.HW.DeviceItem || item is Siemens.Engineering.HW.IDeviceItem)
                {
                    // Device items expose their children through Elements. GetSubItem returns the
                    // same property for them, so the SubItem and SubFolder of a device item list
                    // the same elements.
                    subfolder = item.Elements;
                }
                else if (item is Siemens.Engineering.HW.DeviceUserFolder ||
                         item is Siemens.Engineering.SW.ProgramblockSystemFolder || item is Siemens.Engineering.SW.ProgramblockUserFolder ||
                         item is Siemens.Engineering.SW.ControllerTagSystemFolder || item is Siemens.Engineering.SW.ControllerTagUserFolder ||
                         item is Siemens.Engineering.SW.ControllerDatatypeSystemFolder || item is Siemens.Engineering.SW.ControllerDatatypeUserFolder ||
                         item is Siemens.Engineering.Hmi.Tag.TagSystemFolder || item is Siemens.Engineering.Hmi.Tag.TagUserFolder ||
                         item is Siemens.Engineering.Hmi.Screen.ScreenSystemFolder || item is Siemens.Engineering.Hmi.Screen.ScreenUserFolder)
                {
                    // Every system and user folder listed here keeps its child folders in a
                    // Folders property. Block folders, tag folders, data type folders and screen
                    // folders are all walked the same way.
                    subfolder = item.Folders;
                }
            }
            return subfolder;
        }

        #endregion

        #region GetSubItem

        /// <summary>
        /// Lists all Tag and subitems of this TagTable. If the table consists of massive tags (more then 20.000 items) the processing performance decrease significantly, please change tag settings to DoNotLoad
        /// </summary>
        /// <param name="item">Siemens.Engineering.Hmi.Tag.TagTable </param>
        /// <returns>Siemens.Engineering.Hmi.Tag.Tag Container</returns>
        public static object GetSubItem(dynamic item)
        {
            // Stays null when the input is null or when no type test below matches. Tagtables
            // treats that null as an empty result.
            object subitem = null;
            if (item != null)
            {
                // The tests run in order and the first match wins. Device items are tested first
                // and return their Elements, as in GetSubFolder.
                if (item is Siemens.Engineering.HW.DeviceItem || item is Siemens.Engineering.HW.IDeviceItem)
                {
                   
                    subitem = item.Elements;
                }
                else if (item is Siemens.Engineering.SW.ProgramblockSystemFolder)
                {
                    // System and user block folders both return their Blocks, in two separate
                    // branches.
                    subitem = item.Blocks;
                }
                else if (item is Siemens.Engineering.SW.ProgramblockUserFolder)
                {
                    subitem = item.Blocks;
                }
                else if (item is Siemens.Engineering.SW.ControllerTagUserFolder)
                {
                    // Controller tag user folders and, in a later branch, controller tag system
                    // folders both return TagTables.
                    subitem = item.TagTables;
                }
                else if (item is Siemens.Engineering.HW.ControllerTarget)
                {
                    // A controller target returns its single tag folder rather than a collection
                    // of children.
                    subitem = item.ControllerTagFolder;
                }
                else if (item is Siemens.Engineering.Hmi.HmiTarget)
                {
                    // An HMI target likewise returns its single tag folder.
                    subitem = item.TagFolder;
                }
                else if (item is Siemens.Engineering.Hmi.Tag.TagSystemFolder || item is Siemens.Engineering.SW.ControllerTagSystemFolder || item is Siemens.Engineering.Hmi.Tag.TagUserFolder)
                {
                    subitem = item.TagTables;
                }
                else if (item is Siemens.Engineering.Hmi.Tag.TagTable)
                {
                    // A tag table returns the container of its tags. The summary above notes that
                    // this is slow for very large tables.
                    subitem = item.Tag;
                }
                else if (item is Siemens.Engineering.SW.ControllerDatatypeSystemFolder || item is Siemens.Engineering.SW.ControllerDatatypeUserFolder)
                {
                    subitem = item.Datatypes;
                }
                else if (item is Siemens.Engineering.SW.ExternalSourceSystemFolder)
                {
                    subitem = item.ExternalSources;
                }
                else if (item is Siemens.Engineering.Hmi.Communication.ConnectionAggregation)
                {
                    // Connection aggregations, and the aggregations and overview in the next
                    // branches, are already the container. The item itself is therefore returned
                    // for the caller to enumerate.
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Hmi.Cycle.CycleAggregation)
                {
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Hmi.TextGraphicList.GraphicListAggregation)
                {
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Hmi.TextGraphicList.TextListAggregation)
                {
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Hmi.Screen.ScreenOverview)
                {
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Hmi.RuntimeScripting.VBScriptSystemFolder || item is Siemens.Engineering.Hmi.RuntimeScripting.VBScriptUserFolder)
                {
                    // System and user VB script folders both return their VBScripts collection.
                    subitem = item.VBScripts;
                }
                else if (item is Siemens.Engineering.Hmi.Screen.ScreenSystemFolder || item is Siemens.Engineering.Hmi.Screen.ScreenUserFolder)
                {
                    subitem = item.Screens;
                }
                else if (item is Siemens.Engineering.Hmi.Screen.ScreenTemplateSystemFolder || item is Siemens.Engineering.Hmi.Screen.ScreenTemplateUserFolder)
                {
                    // System and user screen template folders both return their ScreenTemplates
                    // collection.
                    subitem = item.ScreenTemplates;
                }
                else if (item is Siemens.Engineering.Hmi.Globalization.MultiLingualGraphicAggregation)
                {
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Hmi.Tag.Tag)
                {
                    // A tag returns its Tags, which gives the child tags below it.
                    subitem = item.Tags;
                }
                else if (item is Siemens.Engineering.DeviceUserFolderAggregation)
                {
                    // A device user folder aggregation is returned as it is, matching the first
                    // branch of GetSubFolder.
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Library.ProjectLibrary)
                {
                    // A project library is returned as it is, and the caller enumerates it
                    // directly.
                    subitem = item;
                }
                else if (item is Siemens.Engineering.Library.Types.LibraryTypeSystemFolder || item is Siemens.Engineering.Library.Types.LibraryTypeUserFolder)
                {
                    // Library type folders return their Types, and the master copy folders in the
                    // next branch return their MasterCopies.
                    subitem = item.Types;
                }
                else if (item is Siemens.Engineering.Library.MasterCopies.MasterCopySystemFolder || item is Siemens.Engineering.Library.MasterCopies.MasterCopyUserFolder)
                {
                    subitem = item.MasterCopies;
                }
            }
            // Returns the selected container, or null when nothing matched.
            return subitem;
        }

        #endregion



      
    }
}
