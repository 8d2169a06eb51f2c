/*
 * Drives CTIAOpenness through its ITIAOpenness interface against a running portal and a copy of
 * the sample project in a temporary folder. The constructor copies the project and starts the
 * portal, and Dispose shuts the portal and removes the folder. Each test opens, exports, compiles
 * or parses through calls that return 0 on success. Results then come back through separate
 * getters after the call that fills them, such as GetCreatedOpcEditorXml after CreateOpcEditorXml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Engineering;
using Siemens.Engineering.SW;
using Xunit;

// CTIAOpenness keeps its results in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tiaopenness.Tests
{
    /// <summary>
    /// The jobs a COM caller runs, on a copy of the sample project in a temporary folder.
    /// </summary>
    public class CTIAOpennessTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly ITIAOpenness m_tia = new CTIAOpenness();

        public CTIAOpennessTests()
        {
            // Each test works on its own copy, since one test rewrites the project file.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RobotCell.ap13"), ProjectFile);
            Assert.Equal(0, m_tia.StartTIA(1));
        }

        private string ProjectFile => Path.Combine(m_folder, "RobotCell.ap13");

        /// <summary>
        /// Directory.CreateDirectory returns an existing folder as it is, so every read of this
        /// property gives the same path.
        /// </summary>
        private string ExportFolder => Directory.CreateDirectory(Path.Combine(m_folder, "export")).FullName;

        public void Dispose()
        {
            Assert.Equal(0, m_tia.DisposeTIA());
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void OpenAndCloseProject()
        {
            // With no project open, closing fails with 1.
            Assert.Equal(1, m_tia.CloseProject());
            Assert.Equal(0, m_tia.OpenProject(ProjectFile));
            Assert.Equal(0, m_tia.CloseProject());
        }

        [Fact]
        public void MissingProjectGivesReasonAndDetail()
        {
            Assert.Equal(1, m_tia.OpenProject(Path.Combine(m_folder, "Missing.ap13")));
            // The error holds the fixed reason and the detail on two lines joined by CRLF.
            string[] lines = m_tia.GetLastTiaError().Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(2, lines.Length);
            Assert.Equal("The project could not be opened.", lines[0]);
            Assert.Contains("Missing.ap13", lines[1]);
        }

        [Fact]
        public void OlderProjectOpensThroughTheUpgrade()
        {
            // Lowering the version attribute of the copy makes OpenProject take its upgrade path,
            // after which the stations read the same.
            File.WriteAllText(ProjectFile, File.ReadAllText(ProjectFile).Replace("Version=\"V13 SP1\"", "Version=\"V13\""));
            Assert.Equal(0, m_tia.OpenProject(ProjectFile));
            Assert.Equal("<PLC_1><PLC_2>", m_tia.GetStationList());
        }

        [Fact]
        public void StationListHoldsOnlyThePlcStations()
        {
            m_tia.OpenProject(ProjectFile);
            Assert.Equal("<PLC_1><PLC_2>", m_tia.GetStationList());
            // The length is that of the list text: two entries of seven characters make 14.
            Assert.Equal(14, m_tia.GetStationListLength());
        }

        [Fact]
        public void ExportStationWritesInconsistentBlocksOnlyAfterCompile()
        {
            m_tia.OpenProject(ProjectFile);
            string project = File.ReadAllText(ProjectFile);
            // A stale file in the export folder, which must be gone after the export.
            File.WriteAllText(Path.Combine(ExportFolder, "Earlier.xml"), "<Earlier />");
            string[] consistent = { "Broken_Type", "DB_Broken", "DB_Optimized", "DB_Robot", "Default tag table", "Gripper", "Gripper_DB", "Main", "Position" };

            // Before compiling, DB_Axes and Tool are inconsistent, so they are reported as faulty
            // and written to no file.
            Assert.Equal(0, m_tia.ExportStation("PLC_1", ExportFolder));
            Assert.Equal("<DB_Axes><Tool>", m_tia.GetFaultyBlockNames());
            Assert.Equal(consistent, ExportedNames());

            Assert.Equal(0, m_tia.CompileStation("PLC_1"));
            Assert.Equal(0, m_tia.ExportStation("PLC_1", ExportFolder));
            Assert.Equal("", m_tia.GetFaultyBlockNames());
            // Both lists are sorted ordinally, so DB_Axes lands before Default tag table because
            // 'B' sorts before 'e'.
            Assert.Equal(consistent.Concat(new[] { "DB_Axes", "Tool" }).OrderBy(n => n, StringComparer.Ordinal), ExportedNames());

            // The save prompt is declined, so the project file stays as it was.
            Assert.Equal(0, m_tia.CloseProject());
            Assert.Equal(project, File.ReadAllText(ProjectFile));
        }

        [Fact]
        public void OpcEditorXmlOfTheCompiledStation()
        {
            m_tia.OpenProject(ProjectFile);
            m_tia.CompileStation("PLC_1");
            m_tia.ExportStation("PLC_1", ExportFolder);

            int length = m_tia.CreateOpcEditorXml(ExportFolder);
            // The returned length is that of the XML the getter hands back afterwards.
            string xml = m_tia.GetCreatedOpcEditorXml();
            Assert.Equal(xml.Length, length);
            XElement[] items = XElement.Parse(xml).Descendants("Item").ToArray();
            Func<string, string> address = name => (string)items.Single(i => (string)i.Attribute("Name") == name).Attribute("Address");
            Assert.Equal("DB10.DBX0.2", address("DB_Robot.Busy"));
            Assert.Equal("DB10.DBW10", address("DB_Robot.Grip.Force"));
            Assert.Equal("DB10.DBD30", address("DB_Robot.Tool.Offset.X"));
            Assert.Equal("DB10.DBB44", address("DB_Robot.Positions"));
            Assert.Equal("DB11.DBD4", address("Gripper_DB.Cycles"));
            Assert.Equal("DB12.DBX12.0", address("DB_Axes.Axes[1].Valid"));
            Assert.Equal("MD10", address("Counter"));
            Assert.DoesNotContain("Gripper_DB.Step", xml);
            // Each getter lists names in angle brackets, one pair per name.
            Assert.Equal("<Broken_Type>", m_tia.GetUnresovledTypes());
            Assert.Equal("<DB_Optimized><DB_Broken>", m_tia.GetUnresovledDatablocks());
            Assert.Equal("<Pose><NoAddr>", m_tia.GetUnresovledSymbols());
        }

        [Fact]
        public void ExportPlcItemNamesWhatIsWrong()
        {
            // The checks run on the null object first, then on the path, empty or missing, then on
            // the type. So a string with a valid folder fails only the type check, and each case
            // returns a message rather than throwing.
            Assert.Equal("No export object.", CTIAOpenness.ExportPlcItem(null, ExportOptions.None, m_folder));
            Assert.Equal("wrong export path.", CTIAOpenness.ExportPlcItem("item", ExportOptions.None, ""));
            Assert.Equal("wrong export path.", CTIAOpenness.ExportPlcItem("item", ExportOptions.None, Path.Combine(m_folder, "missing")));
            Assert.Equal("wrong object type. (only IEngineeringObject)", CTIAOpenness.ExportPlcItem("item", ExportOptions.None, m_folder));
        }

        [Fact]
        public void DisposeTIAClosesThePortalThatAnotherInstanceFollowed()
        {
            bool disposed = false;
            ((CTIAOpenness)m_tia).m_TiaPortal.Disposed += (sender, e) => disposed = true;
            // This second instance must not keep DisposeTIA of the first from disposing the portal
            // it started, as the Disposed handler shows.
            new CTIAOpenness();
            Assert.Equal(0, m_tia.DisposeTIA());
            Assert.True(disposed);
        }

        [Fact]
        public void ExportPlcItemReplacesTheEarlierFileOfABlockWithAColon()
        {
            // ProjectObject.Children turns the XML into a list holding one consistent Block named
            // Pump:1.
            Block block = ProjectObject.Children<List<Block>, Block>(XElement.Parse("<Program><Block Name='Pump:1' IsConsistent='true'><Document /></Block></Program>"))[0];
            string exported = "Export Pump:1 in Folder " + m_folder;
            Assert.Equal(exported, CTIAOpenness.ExportPlcItem(block, ExportOptions.None, m_folder));
            // The second export gives the same message, so the file left by the first is replaced
            // rather than reported.
            Assert.Equal(exported, CTIAOpenness.ExportPlcItem(block, ExportOptions.None, m_folder));
            // No export failed, so the shared faulty list stays empty.
            Assert.Equal("", CTIAOpenness.m_FaultyBlocks);
        }

        private string[] ExportedNames()
        {
            // Ordinal order keeps the comparison independent of the culture.
            return Directory.GetFiles(ExportFolder).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
