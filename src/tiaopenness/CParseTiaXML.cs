using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace tiaopenness
{
    /// <summary>
    /// Turns the SimaticML files of an exported station into an OPC editor XML of absolute
    /// addresses, laid out as S7-300/400 lay out a DB with standard access.
    /// </summary>
    public class CParseTiaXML
    {
        /// <summary>
        /// Runs of "&lt;Name&gt;" entries, like m_FaultyBlocks.
        /// </summary>
        public string m_unresolvabeleTypes = "";
        public string m_unresolvableDatablocks = "";
        public string m_unresolvedSymbols = "";

        private static readonly XNamespace m_interface = "http://www.siemens.com/automation/Openness/SW/Interface/v1";

        /// <summary>
        /// Bit sizes of the elementary types; String[n] is computed apart.
        /// </summary>
        private static readonly Dictionary<string, int> m_elementaryBits = new Dictionary<string, int>
        {
            { "Bool", 1 }, { "Byte", 8 }, { "Char", 8 }, { "SInt", 8 }, { "USInt", 8 },
            { "Word", 16 }, { "Int", 16 }, { "UInt", 16 }, { "Date", 16 }, { "S5Time", 16 },
            { "DWord", 32 }, { "DInt", 32 }, { "UDInt", 32 }, { "Real", 32 }, { "Time", 32 }, { "Time_Of_Day", 32 },
            { "LReal", 64 }, { "LInt", 64 }, { "ULInt", 64 }, { "LWord", 64 }, { "Date_And_Time", 64 }, { "String", 2048 }
        };

        /// <summary>
        /// The PLC data types resolved so far, by name.
        /// </summary>
        private readonly Dictionary<string, s7type> m_types = new Dictionary<string, s7type>();

        /// <summary>
        /// Reads every *.xml file of ExportPath and returns the OPC editor XML; a missing folder
        /// throws.
        /// </summary>
        public string CreateOpcEditorXmlFromExportPath(string ExportPath)
        {
            List<XElement> objects = Directory.GetFiles(ExportPath, "*.xml").OrderBy(f => f, System.StringComparer.Ordinal)
                .SelectMany(f => XDocument.Load(f).Root.Elements()).ToList();

            // Data types may use each other in any file order: each pass resolves those whose
            // types are all resolved, until a pass resolves none.
            List<XElement> datatypes = objects.Where(o => o.Name == "SW.ControllerDatatype").ToList();
            bool resolvedOne = true;
            while (resolvedOne)
            {
                resolvedOne = false;
                foreach (XElement datatype in datatypes.Where(d => !m_types.ContainsKey(Attribute(d, "Name"))))
                {
                    s7type type = new s7type() { m_name = Attribute(datatype, "Name") };
                    int bitpos = 0;
                    if (LayoutMembers(Sections(datatype).Elements(m_interface + "Member"), "", ref bitpos, type))
                    {
                        type.m_bitlen = Even(bitpos);
                        type.m_fResolved = true;
                        m_types[type.m_name] = type;
                        resolvedOne = true;
                    }
                }
            }
            foreach (XElement datatype in datatypes.Where(d => !m_types.ContainsKey(Attribute(d, "Name"))))
            {
                m_unresolvabeleTypes += "<" + Attribute(datatype, "Name") + ">";
            }

            XElement opcEditor = new XElement("OpcEditor");
            foreach (XElement datablock in objects.Where(o => o.Name == "SW.GlobalDB" || o.Name == "SW.InstanceDB").OrderBy(o => int.Parse(Attribute(o, "Number"))))
            {
                s7type db = LayoutDatablock(datablock);
                if (db == null)
                {
                    m_unresolvableDatablocks += "<" + Attribute(datablock, "Name") + ">";
                    continue;
                }
                opcEditor.Add(new XElement("Datablock", new XAttribute("Name", db.m_name), new XAttribute("Number", db.m_number),
                    new XAttribute("ByteLength", db.m_bitlen / 8), db.m_elementlist.Select(Item)));
            }

            XElement symbols = new XElement("Symbols");
            foreach (XElement tag in objects.Where(o => o.Name == "SW.ControllerTagTable").Descendants("SW.ControllerTag"))
            {
                s7element symbol = Symbol(tag);
                if (symbol == null)
                {
                    m_unresolvedSymbols += "<" + Attribute(tag, "Name") + ">";
                }
                else
                {
                    symbols.Add(Item(symbol));
                }
            }
            opcEditor.Add(symbols);
            return opcEditor.ToString();
        }

        /// <summary>
        /// Lays out a data block with its absolute addresses, or returns null when it is optimized
        /// or uses a type that is unknown or unresolvable.
        /// </summary>
        private s7type LayoutDatablock(XElement datablock)
        {
            if (Attribute(datablock, "MemoryLayout") == "Optimized")
            {
                return null;
            }
            s7type db = new s7type() { m_name = Attribute(datablock, "Name"), m_number = int.Parse(Attribute(datablock, "Number")) };
            List<XElement> sections = Sections(datablock).ToList();
            int bitpos = 0;
            // An instance DB holds the data of these sections in this order; Temp and Constant
            // hold none. A global DB has only Static.
            foreach (string sectionName in new[] { "Input", "Output", "InOut", "Static" })
            {
                bitpos = Even(bitpos);
                XElement section = sections.FirstOrDefault(s => (string)s.Attribute("Name") == sectionName);
                if (section != null && !LayoutMembers(section.Elements(m_interface + "Member"), db.m_name + ".", ref bitpos, db))
                {
                    return null;
                }
            }
            db.m_bitlen = Even(bitpos);
            db.m_fResolved = true;
            foreach (s7element element in db.m_elementlist)
            {
                string width = element.datatype == "Bool" ? "X" : element.datatype.StartsWith("Array") ? "B"
                    : element.bytelen == 2 ? "W" : element.bytelen == 4 ? "D" : "B";
                element.address = "DB" + db.m_number + ".DB" + width + (element.bitoffset / 8) + (width == "X" ? "." + (element.bitoffset % 8) : "");
            }
            return db;
        }

        /// <summary>
        /// Adds the leaf variables of members to type from bitpos on, with prefix before their
        /// names; false when a member uses a type that is unknown or not resolved.
        /// </summary>
        private bool LayoutMembers(IEnumerable<XElement> members, string prefix, ref int bitpos, s7type type)
        {
            foreach (XElement member in members)
            {
                string name = prefix + (string)member.Attribute("Name");
                string datatype = (string)member.Attribute("Datatype");
                string comment = (string)member.Elements(m_interface + "Comment").Elements(m_interface + "MultiLanguageText").FirstOrDefault() ?? "";
                Match array = Regex.Match(datatype, @"^Array\[(-?\d+)\.\.(-?\d+)\] of (.+)$");
                if (!array.Success)
                {
                    if (!LayoutValue(member, datatype, name, comment, ref bitpos, type))
                    {
                        return false;
                    }
                    continue;
                }
                int low = int.Parse(array.Groups[1].Value);
                int count = int.Parse(array.Groups[2].Value) - low + 1;
                string elementType = array.Groups[3].Value;
                int elementBits = ElementaryBits(elementType);
                bitpos = Even(bitpos);
                if (elementBits > 0)
                {
                    // An array of an elementary type is one variable, its elements back to back.
                    type.addElement(Element(name, datatype, comment, bitpos, elementBits * count, count));
                    bitpos += elementBits * count;
                }
                else
                {
                    for (int index = low; index < low + count; index++)
                    {
                        if (!LayoutValue(member, elementType, name + "[" + index + "]", comment, ref bitpos, type))
                        {
                            return false;
                        }
                    }
                }
                bitpos = Even(bitpos);
            }
            return true;
        }

        /// <summary>
        /// Adds one value of datatype: a Struct of member's nested members, a PLC data type in
        /// quotes, or an elementary type.
        /// </summary>
        private bool LayoutValue(XElement member, string datatype, string name, string comment, ref int bitpos, s7type type)
        {
            if (datatype == "Struct")
            {
                bitpos = Even(bitpos);
                bool resolved = LayoutMembers(member.Elements(m_interface + "Member"), name + ".", ref bitpos, type);
                bitpos = Even(bitpos);
                return resolved;
            }
            if (datatype.StartsWith("\""))
            {
                s7type used;
                if (!m_types.TryGetValue(datatype.Trim('"'), out used))
                {
                    return false;
                }
                bitpos = Even(bitpos);
                foreach (s7element element in used.m_elementlist)
                {
                    type.addElement(Element(name + "." + element.varname, element.datatype, element.comment,
                        bitpos + element.bitoffset, element.bitlen, element.elements));
                }
                bitpos += used.m_bitlen;
                return true;
            }
            int bits = ElementaryBits(datatype);
            if (bits == 0)
            {
                return false;
            }
            // Bools in a row share a byte; any other type starts at the next byte, and one of two
            // bytes or more at the next even byte.
            if (bits > 1)
            {
                bitpos = bits >= 16 ? Even(bitpos) : (bitpos + 7) / 8 * 8;
            }
            type.addElement(Element(name, datatype, comment, bitpos, bits, 1));
            bitpos += bits;
            return true;
        }

        /// <summary>
        /// A tag of an elementary type at an I, Q or M address, or null.
        /// </summary>
        private s7element Symbol(XElement tag)
        {
            string datatype = Attribute(tag, "DataTypeName");
            Match address = Regex.Match(Attribute(tag, "LogicalAddress") ?? "", @"^%([IQM])(?:(\d+)\.([0-7])|([BWD])(\d+))$");
            int bits = ElementaryBits(datatype);
            if (bits == 0 || !address.Success)
            {
                return null;
            }
            int bitoffset = address.Groups[2].Success ? int.Parse(address.Groups[2].Value) * 8 + int.Parse(address.Groups[3].Value) : int.Parse(address.Groups[5].Value) * 8;
            s7element symbol = Element(Attribute(tag, "Name"), datatype, (string)tag.Descendants("Text").FirstOrDefault() ?? "", bitoffset, bits, 1);
            symbol.address = address.Value.Substring(1);
            return symbol;
        }

        private static s7element Element(string varname, string datatype, string comment, int bitoffset, int bitlen, int elements)
        {
            return new s7element() { varname = varname, datatype = datatype, comment = comment, bitoffset = bitoffset, bitlen = bitlen, bytelen = (bitlen + 7) / 8, elements = elements };
        }

        private static XElement Item(s7element element)
        {
            return new XElement("Item", new XAttribute("Name", element.varname), new XAttribute("Address", element.address),
                new XAttribute("Datatype", element.datatype), new XAttribute("BitOffset", element.bitoffset), new XAttribute("BitLength", element.bitlen),
                new XAttribute("ByteLength", element.bytelen), new XAttribute("Elements", element.elements), new XAttribute("Comment", element.comment));
        }

        /// <summary>
        /// Bits of an elementary type, String[n] included; 0 for any other type.
        /// </summary>
        private static int ElementaryBits(string datatype)
        {
            Match text = Regex.Match(datatype ?? "", @"^String\[(\d+)\]$");
            if (text.Success)
            {
                return (int.Parse(text.Groups[1].Value) + 2) * 8;
            }
            int bits;
            return m_elementaryBits.TryGetValue(datatype ?? "", out bits) ? bits : 0;
        }

        private static int Even(int bitpos)
        {
            return (bitpos + 15) / 16 * 16;
        }

        private static string Attribute(XElement engineeringObject, string name)
        {
            return (string)engineeringObject.Element("AttributeList").Element(name);
        }

        private static IEnumerable<XElement> Sections(XElement engineeringObject)
        {
            return engineeringObject.Element("AttributeList").Elements("Interface").Elements(m_interface + "Sections").Elements(m_interface + "Section");
        }
    }
}
