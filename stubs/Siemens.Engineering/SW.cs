// Stand-in of TIA Portal V13 SP1's Openness API (namespace Siemens.Engineering.SW), not the real
// product: the PLC software folders, blocks, tag tables, data types and external sources of a
// stand-in project file.
using System.Collections.Generic;
using Siemens.Engineering.Compiler;

namespace Siemens.Engineering.SW
{
    public interface IBlock
    {
        string Name { get; }

        bool IsConsistent { get; }

        void Export(string path, ExportOptions exportOptions);

        CompilerResult Compile(BuildOptions buildOptions);
    }

    /// <summary>
    /// In this stub, Compile only marks the block consistent and Export writes a stored document,
    /// unlike TIA, which compiles the code and generates the SimaticML itself.
    /// </summary>
    public class Block : CompilableObject, IBlock
    {
    }

    public abstract class ProgramblockFolderBase : ProjectObject
    {
        public List<IBlock> Blocks => Children<IBlock>();

        public List<ProgramblockUserFolder> Folders => Children<ProgramblockUserFolder>();

        /// <summary>
        /// This only marks the blocks below as consistent, unlike TIA's real compile.
        /// </summary>
        public CompilerResult Compile(BuildOptions buildOptions) => CompileAll();
    }

    public class ProgramblockSystemFolder : ProgramblockFolderBase
    {
    }

    public class ProgramblockUserFolder : ProgramblockFolderBase
    {
    }

    public class ControllerTagTable : ExportableObject
    {
    }

    public abstract class ControllerTagFolderBase : ProjectObject
    {
        public List<ControllerTagTable> TagTables => Children<ControllerTagTable>();

        public List<ControllerTagUserFolder> Folders => Children<ControllerTagUserFolder>();
    }

    public class ControllerTagSystemFolder : ControllerTagFolderBase
    {
    }

    public class ControllerTagUserFolder : ControllerTagFolderBase
    {
    }

    public class ControllerDatatype : CompilableObject
    {
    }

    public abstract class ControllerDatatypeFolderBase : ProjectObject
    {
        public List<ControllerDatatype> Datatypes => Children<ControllerDatatype>();

        public List<ControllerDatatypeUserFolder> Folders => Children<ControllerDatatypeUserFolder>();

        public CompilerResult Compile(BuildOptions buildOptions) => CompileAll();
    }

    public class ControllerDatatypeSystemFolder : ControllerDatatypeFolderBase
    {
    }

    public class ControllerDatatypeUserFolder : ControllerDatatypeFolderBase
    {
    }

    public class ExternalSource : ExportableObject
    {
    }

    public class ExternalSourceSystemFolder : ProjectObject
    {
        public List<ExternalSource> ExternalSources => Children<ExternalSource>();
    }
}
