// Stand-in of TIA Portal V13 SP1's Openness API (namespaces Siemens.Engineering.Hmi and
// Siemens.Engineering.Library), not the real product: an HMI target's tag, screen and screen
// template folders, and its screen overview, connections, cycles, text and graphic lists and
// multilingual graphics, each aggregation being the collection itself; the other types are only
// tested with "is" by the project and stay empty.
using System.Collections.Generic;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.Hmi.Screen;
using Siemens.Engineering.Hmi.Tag;
using Siemens.Engineering.HW;

namespace Siemens.Engineering.Hmi
{
    public class HmiTarget : DeviceItem
    {
        public TagSystemFolder TagFolder => Child<TagSystemFolder>();

        public ScreenSystemFolder ScreenFolder => Child<ScreenSystemFolder>();

        /// <summary>
        /// Compiling in this stub only marks the elements below as consistent, unlike TIA, which
        /// compiles the HMI device and reports errors and warnings.
        /// </summary>
        public CompilerResult Compile(CompilerOptions compilerOptions, BuildOptions buildOptions) => CompileAll();
    }
}

namespace Siemens.Engineering.Hmi.Tag
{
    public class TagTable : ExportableObject
    {
    }

    /// <summary>
    /// Tag has no members in this stub, unlike the real HMI tag, which has at least a name.
    /// </summary>
    public class Tag
    {
    }

    public abstract class TagFolderBase : ProjectObject
    {
        public List<TagTable> TagTables => Children<TagTable>();

        public List<TagUserFolder> Folders => Children<TagUserFolder>();
    }

    public class TagSystemFolder : TagFolderBase
    {
    }

    public class TagUserFolder : TagFolderBase
    {
    }
}

namespace Siemens.Engineering.Hmi.Screen
{
    public class Screen : ExportableObject
    {
    }

    public abstract class ScreenFolderBase : ProjectObject
    {
        public List<Screen> Screens => Children<Screen>();

        public List<ScreenUserFolder> Folders => Children<ScreenUserFolder>();
    }

    public class ScreenSystemFolder : ScreenFolderBase
    {
    }

    public class ScreenUserFolder : ScreenFolderBase
    {
    }

    public class ScreenOverview : List<Screen>
    {
    }

    public class ScreenGlobalElements
    {
    }

    public class ScreenTemplate : ExportableObject
    {
    }

    public abstract class ScreenTemplateFolderBase : ProjectObject
    {
        public List<ScreenTemplate> ScreenTemplates => Children<ScreenTemplate>();
    }

    public class ScreenTemplateSystemFolder : ScreenTemplateFolderBase
    {
    }

    public class ScreenTemplateUserFolder : ScreenTemplateFolderBase
    {
    }
}

namespace Siemens.Engineering.Hmi.Communication
{
    public class Connection : ExportableObject
    {
    }

    public class ConnectionAggregation : List<Connection>
    {
    }
}

namespace Siemens.Engineering.Hmi.Cycle
{
    public class Cycle : ExportableObject
    {
    }

    public class CycleAggregation : List<Cycle>
    {
    }
}

namespace Siemens.Engineering.Hmi.TextGraphicList
{
    public class GraphicList : ExportableObject
    {
    }

    public class GraphicListAggregation : List<GraphicList>
    {
    }

    public class TextList : ExportableObject
    {
    }

    public class TextListAggregation : List<TextList>
    {
    }
}

namespace Siemens.Engineering.Hmi.Globalization
{
    public class MultiLingualGraphic : ExportableObject
    {
    }

    public class MultiLingualGraphicAggregation : List<MultiLingualGraphic>
    {
    }
}

namespace Siemens.Engineering.Hmi.RuntimeScripting
{
    /// <summary>
    /// This folder is empty in this stub, while the real one holds the device's VB scripts.
    /// </summary>
    public class VBScriptSystemFolder
    {
    }

    public class VBScriptUserFolder
    {
    }
}

namespace Siemens.Engineering.Library
{
    public class ProjectLibrary
    {
    }
}

namespace Siemens.Engineering.Library.Types
{
    public class LibraryTypeSystemFolder
    {
    }

    public class LibraryTypeUserFolder
    {
    }
}

namespace Siemens.Engineering.Library.MasterCopies
{
    public class MasterCopySystemFolder
    {
    }

    public class MasterCopyUserFolder
    {
    }
}
