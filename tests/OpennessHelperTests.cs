/*
 * Walks the sample project's device, folder and block trees through OpennessHelper, and exports
 * and compiles objects with it. The constructor has a CTIAOpenness instance start the portal and
 * open the project, and the tests reach the project through its m_Project field. The last test
 * compares the folder export of OpennessHelper with that of CTIAOpenness on HMI folders built from
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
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
using TiaPortalOpennessClassLibrary;
using Xunit;

namespace tiaopenness.Tests
{
    /// <summary>
    /// OpennessHelper over the sample project, as CTIAOpenness opens it.
    /// </summary>
    public class OpennessHelperTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly CTIAOpenness m_tia = new CTIAOpenness();

        public OpennessHelperTests()
        {
            m_tia.StartTIA(1);
            // The sample file is opened where it lies, not copied.
            m_tia.OpenProject(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RobotCell.ap13"));
        }

        public void Dispose()
        {
            m_tia.DisposeTIA();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Each read asks the helper for the first device's target again and casts it to a
        /// controller target.
        /// </summary>
        private ControllerTarget Plc1 => (ControllerTarget)OpennessHelper.GetTarget(m_tia.m_Project.Devices[0]);

        private static IEnumerable<string> Names(IEnumerable<UserFolder> folders) => folders.Select(f => (string)f.ItemData.Name);

        [Fact]
        public void DeviceTree()
        {
            Collection<ItemClass> devices = OpennessHelper.GetDevicesInProject(m_tia.m_Project);
            // The list keeps HMI, drive and PC devices too, unlike GetStationList.
            Assert.Equal(new[] { "PLC_1", "PLC_2", "HMI_1", "Drive_1", "PC-System_1" }, devices.Select(d => (string)d.ItemData.Name));
            // A device without sub items has a null SubItem, not an empty list, and the same holds
            // for the module's input card below.
            Assert.Null(devices[3].SubItem);
            ItemClass module = devices[0].SubItem[1].SubItem[0];
            Assert.Equal("DI 16_1", module.SubItem[0].ItemData.Name);
            Assert.Null(module.SubItem[0].SubItem);

            // Devices inside device folders come back under their UserFolder, here only Line_2.
            UserFolder line = OpennessHelper.GetDevicesInFolders(m_tia.m_Project.DeviceFolders).Single();
            Assert.Equal("Line_2", line.ItemData.Name);
            // An empty subfolder list is still a list, unlike the null of a leaf item.
            Assert.Empty(line.SubFolder);
            Assert.Equal("DI 32_1", line.SubItem[0].SubItem[0].SubItem[0].ItemData.Name);
        }

        [Fact]
        public void FolderTree()
        {
            // The program block system folder comes back as one UserFolder. Its SubItem holds the
            // blocks at its top level, and its SubFolder holds the user folders below.
            UserFolder program = OpennessHelper.SystemFolder(Plc1.ProgramblockFolder).Single();
            Assert.Equal(new[] { "Main", "DB_Robot", "DB_Optimized", "DB_Broken" }, Names(program.SubItem));
            UserFolder robot = program.SubFolder[0];
            Assert.Equal(new[] { "Gripper", "Gripper_DB" }, Names(robot.SubItem));
            Assert.Equal("DB_Axes", robot.SubFolder[0].SubItem[0].ItemData.Name);
            Assert.Empty(robot.SubFolder[0].SubFolder);
            // Userfolder returns only the user folders, here just Robot.
            Assert.Equal(new[] { "Robot" }, Names(OpennessHelper.Userfolder(Plc1.ProgramblockFolder)));

            // A controller target's folders are its device items.
            UserFolder target = OpennessHelper.SystemFolder(Plc1).Single();
            Assert.Equal("DO 16_1", target.SubFolder[0].SubFolder[1].ItemData.Name);
            // A null folder gives null, and so does a UserFolder handed to GetSubFolder.
            Assert.Null(OpennessHelper.SystemFolder(null));
            Assert.Null(OpennessHelper.GetSubFolder(program));
        }

        [Fact]
        public void CompileObject()
        {
            // This is DB_Axes under Robot, inconsistent until compiled; dynamic lets IsConsistent
            // be read without naming the block type.
            dynamic axes = Plc1.ProgramblockFolder.Folders[0].Folders[0].Blocks[0];
            Assert.False(axes.IsConsistent);
            // CompileObject returns a result for a block, and null for null or for the tag folder.
            Assert.NotNull(OpennessHelper.CompileObject(axes, CompilerOptions.Software, BuildOptions.None));
            Assert.True(axes.IsConsistent);
            Assert.Null(OpennessHelper.CompileObject(null, CompilerOptions.Software, BuildOptions.None));
            Assert.Null(OpennessHelper.CompileObject(Plc1.ControllerTagFolder, CompilerOptions.Software, BuildOptions.None));
        }

        [Fact]
        public void ExportFolderItemsAndItem()
        {
            HmiTarget hmi = (HmiTarget)OpennessHelper.GetTarget(m_tia.m_Project.Devices[2]);
            // The screen folder export writes one file per screen, named after the screen.
            Assert.Equal("Export items in " + m_folder, OpennessHelper.ExportFolderItems(hmi.ScreenFolder, ExportOptions.None, m_folder));
            Assert.Equal(new[] { "Robot.xml", "Root screen.xml" }, Directory.GetFiles(m_folder).Select(Path.GetFileName).OrderBy(n => n));

            // ExportItem names the object and the folder in its message and writes the object to
            // its name plus .xml.
            Assert.Equal("Export Default tag table in Folder " + m_folder, OpennessHelper.ExportItem(hmi.TagFolder.TagTables[0], ExportOptions.None, m_folder));
            Assert.Contains("<Hmi.Tag.TagTable", File.ReadAllText(Path.Combine(m_folder, "Default tag table.xml")));
        }

        [Fact]
        public void BothFolderExportsWriteSourcesTemplatesAndHmiLists()
        {
            // Eight HMI folder kinds are built from XML through ProjectObject.Children, each
            // holding one named item.
            XElement hmi = XElement.Parse("<HmiTarget>"
                + "<ExternalSourceSystemFolder><ExternalSource Name='Source'><Document /></ExternalSource></ExternalSourceSystemFolder>"
                + "<ScreenTemplateSystemFolder><ScreenTemplate Name='Template'><Document /></ScreenTemplate></ScreenTemplateSystemFolder>"
                + "<Screen Name='Overview'><Document /></Screen><Connection Name='Connection'><Document /></Connection>"
                + "<TextList Name='Texts'><Document /></TextList><GraphicList Name='Graphics'><Document /></GraphicList>"
                + "<Cycle Name='Cycle'><Document /></Cycle><MultiLingualGraphic Name='Logo'><Document /></MultiLingualGraphic></HmiTarget>");
            object[] folders =
            {
                ProjectObject.Children<List<ExternalSourceSystemFolder>, ExternalSourceSystemFolder>(hmi)[0],
                ProjectObject.Children<List<ScreenTemplateSystemFolder>, ScreenTemplateSystemFolder>(hmi)[0],
                ProjectObject.Children<ScreenOverview, Screen>(hmi),
                ProjectObject.Children<ConnectionAggregation, Connection>(hmi),
                ProjectObject.Children<TextListAggregation, TextList>(hmi),
                ProjectObject.Children<GraphicListAggregation, GraphicList>(hmi),
                ProjectObject.Children<CycleAggregation, Cycle>(hmi),
                ProjectObject.Children<MultiLingualGraphicAggregation, MultiLingualGraphic>(hmi),
            };
            // Each export gets its own folder, so the two sets of files can be compared.
            string helperFolder = Directory.CreateDirectory(Path.Combine(m_folder, "helper")).FullName;
            string tiaFolder = Directory.CreateDirectory(Path.Combine(m_folder, "tia")).FullName;
            foreach (object folder in folders)
            {
                // Both exports return the same message, naming only the folder.
                Assert.Equal("Export items in " + helperFolder, OpennessHelper.ExportFolderItems(folder, ExportOptions.None, helperFolder));
                Assert.Equal("Export items in " + tiaFolder, CTIAOpenness.ExportPlcFolderItems(folder, ExportOptions.None, tiaFolder));
            }
            string[] names = { "Connection", "Cycle", "Graphics", "Logo", "Overview", "Source", "Template", "Texts" };
            // Files take the item names, and both exports write the same eight.
            Assert.Equal(names, Directory.GetFiles(helperFolder).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(names, Directory.GetFiles(tiaFolder).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
