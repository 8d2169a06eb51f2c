/*
 * Plain data holders: an s7type collects s7element entries in the order addElement receives them,
 * alongside a name, number, resolved flag and bit length that callers set directly.
 */
using System.Collections.Generic;

namespace tiaopenness
{
    public class s7element
    {
        public string varname;
        public string address;
        public string datatype;
        public string comment;
        public int bitoffset;
        public int bitlen;
        public int bytelen;
        public int elements;
    }

    public class s7type
    {
        public string m_name;
        public int m_number;
        public bool m_fResolved;
        public int m_bitlen;
        public List<s7element> m_elementlist;
        public s7type()
        {
            // Created here so addElement never finds a null list.
            m_elementlist = new List<s7element>();
        }
        public void addElement(s7element element)
        {
            m_elementlist.Add(element);
        }
    }
}
