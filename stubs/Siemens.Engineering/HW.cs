// Stand-in of TIA Portal V13 SP1's Openness API (namespace Siemens.Engineering.HW), not the real
// product: devices, device items and device folders of a stand-in project file.
using System.Collections.Generic;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.SW;

namespace Siemens.Engineering.HW
{
    public class DeviceAggregation : List<Device>
    {
    }

    public class DeviceItemAggregation : List<DeviceItem>
    {
    }

    public interface IDeviceItem
    {
        string Name { get; }

        DeviceItemAggregation Elements { get; }
    }

    public class Device : ProjectObject
    {
        public string Subtype => (string)Node.Attribute("Subtype");

        public DeviceItemAggregation Elements => Children<DeviceItemAggregation, DeviceItem>(Node);

        public DeviceItemAggregation DeviceItems => Elements;

        /// <summary>
        /// In this stub, Compile only turns every IsConsistent="false" attribute at or below the
        /// device to true and returns an empty result, unlike TIA, which compiles hardware and
        /// software and reports messages.
        /// </summary>
        public CompilerResult Compile(CompilerOptions compilerOptions, BuildOptions buildOptions) => CompileAll();
    }

    public class DeviceItem : ProjectObject, IDeviceItem
    {
        public DeviceItemAggregation Elements => Children<DeviceItemAggregation, DeviceItem>(Node);
    }

    public class ControllerTarget : DeviceItem
    {
        public ProgramblockSystemFolder ProgramblockFolder => Child<ProgramblockSystemFolder>();

        public ControllerTagSystemFolder ControllerTagFolder => Child<ControllerTagSystemFolder>();

        public ControllerDatatypeSystemFolder ControllerDatatypeFolder => Child<ControllerDatatypeSystemFolder>();

        public CompilerResult Compile(CompilerOptions compilerOptions, BuildOptions buildOptions) => CompileAll();
    }

    public class DeviceUserFolder : ProjectObject
    {
        public DeviceUserFolderAggregation Folders => Children<DeviceUserFolderAggregation, DeviceUserFolder>(Node);

        public DeviceAggregation Devices => Children<DeviceAggregation, Device>(Node);
    }
}
