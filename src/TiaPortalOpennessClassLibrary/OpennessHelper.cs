/*
 * Builds tree snapshots of a TIA Portal Openness project and compiles engineering objects. Each
 * device or device item is wrapped in an ItemClass node: ItemData holds the Openness object and
 * SubItem holds its children, collected recursively through Elements. Device user folders become
 * UserFolder nodes that nest both their subfolders and their device lists. CompileObject picks a
 * Compile overload by the runtime type of its argument. SystemFolder wraps one system folder,
 * filling its items through Tagtables and GetSubItem and its subfolders through Userfolder.
 */
using System;
using Siemens.Engineering;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.Hmi;
using Siemens.Engineering.Hmi.Communication;
using Siemens.Engineering.Hmi.Cycle;
using Siemens.Engineering.Hmi.Globalization;
using Siemens.Engineering.Hmi.Screen;
using Siemens.Engineering.Hmi.TextGraphicList;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using System.Collections.ObjectModel;

namespace TiaPortalOpennessClassLibrary
{
    public static partial class OpennessHelper
    {
        /// <summary>
        /// Returns null in three cases: a null argument, a type matched by neither branch, or an
        /// exception from Compile. The exception is caught and discarded, so a caller cannot tell a
        /// failed compile from an unsupported type.
        /// </summary>
        public static CompilerResult CompileObject(dynamic device, CompilerOptions compilerOption, BuildOptions buildOption)
        {
            CompilerResult result = null;

            if (device != null)
            {
                try
                {
                    // Devices and HMI or controller targets take both option sets. Blocks,
                    // controller data types and their folders take only the build option. The
                    // argument is dynamic, so each call binds at run time.
                    if (device is Device || device is HmiTarget || device is ControllerTarget)
                    {
                        result = device.Compile(compilerOption, buildOption);
                    }
                    else if (device is IBlock || device is ProgramblockSystemFolder || device is ProgramblockUserFolder ||
                             device is ControllerDatatype || device is ControllerDatatypeSystemFolder || device is ControllerDatatypeUserFolder)
                    {
                        result = device.Compile(buildOption);
                    }

                    // Stays null when the object matched neither branch.
                    return result;

                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            
        }

        /// <summary>
        /// Walks only the top-level devices of the project. Devices inside user folders are
        /// collected by GetDevicesInFolders instead.
        /// </summary>
        public static Collection<ItemClass> GetDevicesInProject(Project project)
        {
            Collection<ItemClass> itemClasses = new Collection<ItemClass>();
            foreach (Device projectDevice in project.Devices)
            {
                ItemClass item = new ItemClass();
                item.ItemData = projectDevice;

                // The check ignores case. A device whose Subtype contains "sinamics" is added
                // without its device item subtree.
                if (!projectDevice.Subtype.ToLowerInvariant().Contains("sinamics"))
                {
                    item.SubItem = GetSubDeviceItemsFromDevice(projectDevice);
                }

                itemClasses.Add(item);
            }
            return itemClasses;
        }

        /// <summary>
        /// The result mirrors the folder hierarchy: a folder's Folders become its SubFolder and its
        /// Devices become its SubItem. An empty aggregation gives an empty collection, which ends
        /// the recursion.
        /// </summary>
        public static Collection<UserFolder> GetDevicesInFolders(DeviceUserFolderAggregation deviceUserFolderAggregation)
        {
            Collection<UserFolder> allDeviceFolder = new Collection<UserFolder>();

            foreach (DeviceUserFolder folder in deviceUserFolderAggregation)
            {
                UserFolder userFolder = new UserFolder();
                userFolder.ItemData = folder;
                userFolder.SubFolder = GetDevicesInFolders(folder.Folders);
                userFolder.SubItem = DeviceEnumerate(folder.Devices);
                allDeviceFolder.Add(userFolder);
            }

            return allDeviceFolder;
        }

        /// <summary>
        /// Unlike GetDevicesInProject, there is no subtype filter here, so every device gets its
        /// full item subtree.
        /// </summary>
        public static Collection<ItemClass> DeviceEnumerate(DeviceAggregation projectDeviceAggregation)
        {
            Collection<ItemClass> itemClasses = new Collection<ItemClass>();

            foreach (Device device in projectDeviceAggregation)
            {
                ItemClass item = new ItemClass();
                item.ItemData = device;
                item.SubItem = GetSubDeviceItemsFromDevice(device);
                itemClasses.Add(item);
            }

            return itemClasses;
        }

        public static Collection<ItemClass> GetSubDeviceItemsFromDevice(Device device)
        {
            Collection<ItemClass> itemClasses = new Collection<ItemClass>();

            foreach (dynamic deviceItem in device.Elements)
            {
                ItemClass item = new ItemClass();
                item.ItemData = deviceItem;

                // Leaf items get a null SubItem rather than an empty collection, so code reading
                // the tree must check for null.
                if (deviceItem.Elements.Count >= 1)
                {
                    item.SubItem = GetSubDeviceItemsFromDeviceItem(deviceItem);
                }
                else
                {
                    item.SubItem = null;
                }

                itemClasses.Add(item);
            }

            return itemClasses;
        }

        /// <summary>
        /// Recurses depth-first with the same leaf rule. For example, an item with one child that
        /// itself has two leaf children gives a node holding one node, which holds two nodes with
        /// null SubItem.
        /// </summary>
        public static Collection<ItemClass> GetSubDeviceItemsFromDeviceItem(IDeviceItem deviceItem)
        {
            Collection<ItemClass> itemClasses = new Collection<ItemClass>();

            foreach (IDeviceItem subdeviceItem in deviceItem.Elements)
            {
                ItemClass item = new ItemClass();
                item.ItemData = subdeviceItem;
                
                if (subdeviceItem.Elements.Count >= 1)
                {
                    item.SubItem = GetSubDeviceItemsFromDeviceItem(subdeviceItem);
                }
                else
                {
                    item.SubItem = null;
                }
               
                itemClasses.Add(item);
            }

            return itemClasses;
        }

        /// <summary>
        /// Returns a one-element collection, or null when the argument is null.
        /// </summary>
        public static Collection<UserFolder> SystemFolder(dynamic controllersysfolderTarget)
        {
            if (controllersysfolderTarget != null)
            {
                Collection<UserFolder> itemFolder = new Collection<UserFolder>();
                UserFolder userFolder = new UserFolder
                {
                    ItemData = controllersysfolderTarget,
                    SubItem = Tagtables(GetSubItem(controllersysfolderTarget))
                };

                // External sources, HMI connections, cycles, graphic and text lists, screen global
                // elements, screen overview and multilingual graphics get only items and no
                // SubFolder.
                if (!(
                        controllersysfolderTarget is ExternalSourceSystemFolder ||
                        controllersysfolderTarget is ConnectionAggregation ||
                        controllersysfolderTarget is CycleAggregation ||
                        controllersysfolderTarget is GraphicListAggregation ||
                        controllersysfolderTarget is TextListAggregation ||
                        controllersysfolderTarget is ScreenGlobalElements ||
                        controllersysfolderTarget is ScreenOverview ||
                        controllersysfolderTarget is MultiLingualGraphicAggregation
                    ))
                {

                    // A controller target passes its Elements to Userfolder, while the other
                    // folders pass themselves.
                    if (controllersysfolderTarget is ControllerTarget)
                    {
                        userFolder.SubFolder = Userfolder(controllersysfolderTarget.Elements);
                    }
                    else
                    {
                        userFolder.SubFolder = Userfolder(controllersysfolderTarget);
                    }
                }

                itemFolder.Add(userFolder);

                return itemFolder;
            }

            return null;
        }
    }
}
