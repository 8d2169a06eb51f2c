/*
 * Checks the byte and bit addresses CParseTiaXML gives to members of small SimaticML exports, and
 * which types, datablocks and tags it drops. Each test writes XML files into its own temporary
 * folder through Write and Datablock. It then parses the result once through OpcEditor and looks
 * up items by name with Address, and Dispose removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace tiaopenness.Tests
{
    /// <summary>
    /// The layout rules of CParseTiaXML, on small SimaticML files in a temporary folder.
    /// </summary>
    public class CParseTiaXMLTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh, randomly named
        /// folder.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly CParseTiaXML m_parser = new CParseTiaXML();
        private XElement m_opcEditor;

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The file holds only what the parser reads here: the block kind, a Static section in the
        /// interface namespace, the block name, and any extra elements placed after the name.
        /// </summary>
        private void Write(string file, string kind, string name, string members, string attributes = "")
        {
            File.WriteAllText(Path.Combine(m_folder, file + ".xml"), "<Document><SW." + kind + " ID=\"0\"><AttributeList><Interface>"
                + "<Sections xmlns=\"http://www.siemens.com/automation/Openness/SW/Interface/v1\"><Section Name=\"Static\">" + members
                + "</Section></Sections></Interface><Name>" + name + "</Name>" + attributes + "</AttributeList></SW." + kind + "></Document>");
        }

        private void Datablock(string members, string memoryLayout = "Standard")
        {
            // Every datablock here has the name DB and the number 5, so item names start with
            // "DB." and addresses with "DB5.".
            Write("DB", "GlobalDB", "DB", members, "<MemoryLayout>" + memoryLayout + "</MemoryLayout><Number>5</Number>");
        }

        private static string Member(string name, string datatype, string members = "")
        {
            // User types are written as quoted names, so their quotes become &quot; to stay inside
            // the attribute; nested members make a Struct.
            return "<Member Name=\"" + name + "\" Datatype=\"" + datatype.Replace("\"", "&quot;") + "\">" + members + "</Member>";
        }

        /// <summary>
        /// The parser's XML of the folder, parsed once per test.
        /// </summary>
        private XElement OpcEditor => m_opcEditor = m_opcEditor ?? XElement.Parse(m_parser.CreateOpcEditorXmlFromExportPath(m_folder));

        private string Address(string name)
        {
            return (string)OpcEditor.Descendants("Item").Single(i => (string)i.Attribute("Name") == name).Attribute("Address");
        }

        [Fact]
        public void BoolsShareAByteAndOtherTypesAlign()
        {
            // Traced: A and B share byte 0, Byte C takes byte 1, D starts byte 2, Int E skips byte
            // 3 to sit at the even byte 4, F takes byte 6, and Char G takes byte 7 with no
            // alignment.
            Datablock(Member("A", "Bool") + Member("B", "Bool") + Member("C", "Byte") + Member("D", "Bool") + Member("E", "Int") + Member("F", "Bool") + Member("G", "Char"));
            Assert.Equal(new[] { "DB5.DBX0.0", "DB5.DBX0.1", "DB5.DBB1", "DB5.DBX2.0", "DB5.DBW4", "DB5.DBX6.0", "DB5.DBB7" }, "ABCDEFG".Select(c => Address("DB." + c)));
            // Bytes 0 to 7 are used, so the block is 8 bytes long.
            Assert.Equal("8", (string)OpcEditor.Element("Datablock").Attribute("ByteLength"));
        }

        [Fact]
        public void StructsAndDataTypesTakeEvenBytes()
        {
            Write("Flag", "ControllerDatatype", "Flag", Member("On", "Bool"));
            // A takes byte 0, and struct S skips byte 1 to start at 2. Though S holds one Bool, T
            // starts at 4, so each takes two bytes, and C follows at 6.
            Datablock(Member("A", "Bool") + Member("S", "Struct", Member("B", "Bool")) + Member("T", "\"Flag\"") + Member("C", "Bool"));
            Assert.Equal(new[] { "DB5.DBX0.0", "DB5.DBX2.0", "DB5.DBX4.0", "DB5.DBX6.0" }, new[] { "A", "S.B", "T.On", "C" }.Select(n => Address("DB." + n)));
        }

        [Fact]
        public void ArraysAndStrings()
        {
            Write("Point", "ControllerDatatype", "Point", Member("R", "Real") + Member("V", "Bool"));
            // Ten Bools fill bytes 0 and 1. Each Point, a Real plus a Bool, takes 6 bytes, so P[2]
            // starts at 8 and S at 14. S, of four characters, takes 6 bytes, and L, of default
            // length, takes 256 from 20, putting W at 276.
            Datablock(Member("Bits", "Array[0..9] of Bool") + Member("P", "Array[1..2] of \"Point\"") + Member("S", "String[4]") + Member("L", "String") + Member("W", "Word"));
            XElement bits = OpcEditor.Descendants("Item").First();
            // The array item carries its start byte, its element count and its byte length.
            Assert.Equal(new[] { "DB5.DBB0", "10", "2" }, new[] { "Address", "Elements", "ByteLength" }.Select(a => (string)bits.Attribute(a)));
            Assert.Equal(new[] { "DB5.DBD2", "DB5.DBX6.0", "DB5.DBD8", "DB5.DBB14", "DB5.DBB20", "DB5.DBW276" }, new[] { "P[1].R", "P[1].V", "P[2].R", "S", "L", "W" }.Select(n => Address("DB." + n)));
        }

        [Fact]
        public void DataTypesResolveInAnyFileOrderUnlessAChainBreaks()
        {
            // Outer is written before Inner yet resolves. Loop_A and Loop_B refer to each other,
            // and Uses_Broken fails only through Uses_Missing, whose type has no file.
            Write("a", "ControllerDatatype", "Outer", Member("I", "\"Inner\""));
            Write("b", "ControllerDatatype", "Inner", Member("X", "Int"));
            Write("c", "ControllerDatatype", "Loop_A", Member("B", "\"Loop_B\""));
            Write("d", "ControllerDatatype", "Loop_B", Member("A", "\"Loop_A\""));
            Write("e", "ControllerDatatype", "Uses_Missing", Member("M", "\"Missing\""));
            Write("f", "ControllerDatatype", "Uses_Broken", Member("U", "\"Uses_Missing\""));
            Datablock(Member("O", "\"Outer\""));
            // Nested names join with dots, and the Int inside two user types still lands at byte
            // 0.
            Assert.Equal("DB5.DBW0", Address("DB.O.I.X"));
            Assert.Equal("<Loop_A><Loop_B><Uses_Missing><Uses_Broken>", m_parser.m_unresolvabeleTypes);
        }

        [Fact]
        public void OptimizedOrUnresolvableDatablocksAreLeftOut()
        {
            Write("DB_Unknown", "GlobalDB", "DB_Unknown", Member("U", "Unknown_Type"), "<MemoryLayout>Standard</MemoryLayout><Number>7</Number>");
            // Both blocks are dropped: DB for its Optimized layout, DB_Unknown for a datatype the
            // parser cannot resolve.
            Datablock(Member("A", "Bool"), "Optimized");
            Assert.Empty(OpcEditor.Elements("Datablock"));
            Assert.Equal("<DB><DB_Unknown>", m_parser.m_unresolvableDatablocks);
        }

        [Fact]
        public void TagsNeedAnElementaryTypeAndAnIqmAddress()
        {
            // Five tags, each given as name, datatype and address. The user type, the peripheral
            // address and the timer address are rejected, while the Q and M addresses pass without
            // their percent sign.
            File.WriteAllText(Path.Combine(m_folder, "Tags.xml"), "<Document><SW.ControllerTagTable ID=\"0\"><AttributeList><Name>Tags</Name></AttributeList><ObjectList>"
                + string.Concat(new[] { "Out|Word|%QW4", "Typed|\"Flag\"|%M0.0", "Peripheral|Int|%IW256:P", "Timer|Bool|%T1", "Marker|Bool|%M3.7" }.Select(t => t.Split('|')).Select(t =>
                    "<SW.ControllerTag ID=\"1\"><AttributeList><DataTypeName>" + t[1] + "</DataTypeName><LogicalAddress>" + t[2] + "</LogicalAddress><Name>" + t[0] + "</Name></AttributeList></SW.ControllerTag>"))
                + "</ObjectList></SW.ControllerTagTable></Document>");
            Assert.Equal(new[] { "QW4", "M3.7" }, new[] { "Out", "Marker" }.Select(Address));
            Assert.Equal("<Typed><Peripheral><Timer>", m_parser.m_unresolvedSymbols);
        }

        [Fact]
        public void MissingFolderGivesZero()
        {
            // A folder that does not exist gives a length of 0.
            Assert.Equal(0, new CTIAOpenness().CreateOpcEditorXml(Path.Combine(m_folder, "missing")));
        }
    }
}
