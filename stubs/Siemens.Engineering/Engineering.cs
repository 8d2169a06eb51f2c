// Stand-in of TIA Portal V13 SP1's Openness API (namespace Siemens.Engineering), not the real
// product: written from the calls of this project, its example and tests. A project is a plain XML
// file whose elements are named after the classes of this stand-in (stubs/projects/RobotCell.ap13).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.HW;

namespace Siemens.Engineering
{
    public enum TiaPortalMode { WithUserInterface, WithoutUserInterface }

    public enum ExportOptions { None }

    public enum ConfirmationChoices { YesNo, OkCancel }

    public enum ConfirmationResult { Yes, No, Ok, Cancel }

    public interface IEngineeringObject
    {
    }

    public class ConfirmationEventArgs : EventArgs
    {
        public ConfirmationChoices Choices { get; set; }

        public ConfirmationResult Result { get; set; }

        public bool IsHandled { get; set; }
    }

    /// <summary>
    /// Its message has TIA's layout: a headline, a blank line, the reason, a blank line, a detail.
    /// </summary>
    public class EngineeringTargetInvocationException : Exception
    {
        public EngineeringTargetInvocationException(string method, string reason, string detail)
            : base("Error when calling method '" + method + "'.\r\n\r\n" + reason + "\r\n\r\n" + detail + "\r\n")
        {
        }
    }

    public class DeviceUserFolderAggregation : List<DeviceUserFolder>
    {
    }

    public class TiaPortal : IDisposable
    {
        public event EventHandler<ConfirmationEventArgs> Confirmation;

        public event EventHandler Disposed;

        public TiaPortal(TiaPortalMode mode)
        {
            Projects = new ProjectComposition(this);
        }

        public ProjectComposition Projects { get; }

        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the Confirmation handlers; a prompt that no handler answers counts as no answer.
        /// </summary>
        internal bool Confirm(ConfirmationChoices choices, ConfirmationResult wanted)
        {
            ConfirmationEventArgs args = new ConfirmationEventArgs { Choices = choices };
            Confirmation?.Invoke(this, args);
            return args.IsHandled && args.Result == wanted;
        }
    }

    public class ProjectComposition
    {
        private readonly TiaPortal m_portal;

        internal ProjectComposition(TiaPortal portal)
        {
            m_portal = portal;
        }

        /// <summary>
        /// Reads a project file; one older than V13 SP1 opens only when the upgrade prompt is
        /// answered Ok.
        /// </summary>
        public Project Open(string path)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(path);
            }
            catch (Exception exception)
            {
                throw new EngineeringTargetInvocationException("Open", "The project could not be opened.", exception.Message);
            }
            if (document.Root.Name != "Project")
            {
                throw new EngineeringTargetInvocationException("Open", "The project could not be opened.", path + " is no project file.");
            }
            Match version = Regex.Match((string)document.Root.Attribute("Version") ?? "", @"^V(\d+)(?: SP(\d+))?$");
            int level = version.Success ? int.Parse(version.Groups[1].Value) * 10 + (version.Groups[2].Success ? int.Parse(version.Groups[2].Value) : 0) : 0;
            if (level < 131 && !m_portal.Confirm(ConfirmationChoices.OkCancel, ConfirmationResult.Ok))
            {
                throw new EngineeringTargetInvocationException("Open", "The project has to be upgraded to V13 SP1.", "The upgrade was not confirmed.");
            }
            return new Project(m_portal, path, document);
        }
    }

    public class Project
    {
        private readonly TiaPortal m_portal;
        private readonly string m_path;
        private readonly XDocument m_document;
        private bool m_changed;

        internal Project(TiaPortal portal, string path, XDocument document)
        {
            m_portal = portal;
            m_path = path;
            m_document = document;
            m_document.Changed += (sender, e) => m_changed = true;
        }

        public DeviceAggregation Devices => ProjectObject.Children<DeviceAggregation, Device>(m_document.Root);

        public DeviceUserFolderAggregation DeviceFolders => ProjectObject.Children<DeviceUserFolderAggregation, DeviceUserFolder>(m_document.Root);

        /// <summary>
        /// A project that a compile changed is saved only when the prompt is answered Yes.
        /// </summary>
        public void Close()
        {
            if (m_changed && m_portal.Confirm(ConfirmationChoices.YesNo, ConfirmationResult.Yes))
            {
                m_document.Save(m_path);
            }
        }
    }

    /// <summary>
    /// Stand-in part: an object of the project, kept as its element of the project file.
    /// </summary>
    public abstract class ProjectObject : IEngineeringObject
    {
        private static readonly Type[] s_types = typeof(ProjectObject).Assembly.GetTypes();

        public XElement Node { get; private set; }

        public string Name => (string)Node.Attribute("Name");

        /// <summary>
        /// The child elements of node whose class is a T, as objects of that class.
        /// </summary>
        public static TList Children<TList, T>(XElement node) where TList : List<T>, new()
        {
            TList list = new TList();
            foreach (XElement child in node.Elements())
            {
                Type type = s_types.FirstOrDefault(t => t.Name == child.Name.LocalName && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
                if (type != null)
                {
                    ProjectObject item = (ProjectObject)Activator.CreateInstance(type);
                    item.Node = child;
                    list.Add((T)(object)item);
                }
            }
            return list;
        }

        protected List<T> Children<T>() => Children<List<T>, T>(Node);

        protected T Child<T>() => Children<T>().FirstOrDefault();

        /// <summary>
        /// Makes every block and data type at or below this object consistent.
        /// </summary>
        protected CompilerResult CompileAll()
        {
            foreach (XElement element in Node.DescendantsAndSelf().Where(e => (string)e.Attribute("IsConsistent") == "false").ToList())
            {
                element.SetAttributeValue("IsConsistent", true);
            }
            return new CompilerResult();
        }
    }

    /// <summary>
    /// Stand-in part: an object whose element holds the SimaticML document that Export writes.
    /// </summary>
    public abstract class ExportableObject : ProjectObject
    {
        public void Export(string path, ExportOptions exportOptions)
        {
            if (File.Exists(path))
            {
                throw new EngineeringTargetInvocationException("Export", "The file already exists.", path);
            }
            new XDocument(Node.Element("Document")).Save(path);
        }
    }

    /// <summary>
    /// Stand-in part: a block or PLC data type, consistent once compiled.
    /// </summary>
    public abstract class CompilableObject : ExportableObject
    {
        public bool IsConsistent => (bool)Node.Attribute("IsConsistent");

        public CompilerResult Compile(BuildOptions buildOptions) => CompileAll();
    }
}

namespace Siemens.Engineering.Compiler
{
    public enum CompilerOptions { Software }

    public enum BuildOptions { None }

    public class CompilerResult
    {
    }
}
