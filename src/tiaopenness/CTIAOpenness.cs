/*
 * Exposes TIA Portal Openness operations to COM clients, reporting success as 0 and failure as 1
 * or an empty string instead of throwing. The calls must run in order: StartTIA creates the
 * portal, OpenProject keeps the opened project in m_Project, and the station queries walk that
 * project's devices. CloseProject and DisposeTIA release them again. Calling out of order hits a
 * null field, and the catch turns that into the failure result. m_TiaStarted records whether a
 * portal instance exists and gates disposal.
 */
using System;
using System.Linq;


using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

//引用西门子TIA预置组态包
using Siemens.Engineering;
using Siemens.Engineering.HW;
using TiaPortalOpennessClassLibrary;

namespace tiaopenness
{
    [ComVisible(true)]
    [Guid("cd494ab1-7f92-4e41-9683-39b7285265d5")]
    [ProgId("tiaopenness-v13sp1.tia")]
    public partial class CTIAOpenness : ITIAOpenness
    {

        /// <summary>
        /// Null until StartTIA succeeds, and set back to null by DisposeTIA.
        /// </summary>
        public TiaPortal m_TiaPortal;
        /// <summary>
        /// Set by OpenProject; CloseProject does not clear it.
        /// </summary>
        public Project m_Project;

        //构造函数
        public CTIAOpenness()
        {            
            // Hooked in every constructor; the static handler is removed first, so the AppDomain
            // event holds it once however many instances are made.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(MyResolver);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolver);
            
            m_TiaStarted = false;
        }

        //解构函数
        ~CTIAOpenness()
        {
            // Only drops the reference; the finalizer never calls Dispose on the portal.
            if(m_TiaStarted)
            {
                m_TiaPortal = null;
                m_TiaStarted = false;
            }
        }

        public int StartTIA(int iMode)
        {
            try
            {
                // 0 starts the portal with its user interface; any other value, negative ones
                // included, starts it without one.
                if (iMode == 0)
                {
                    m_TiaPortal = new TiaPortal(TiaPortalMode.WithUserInterface);
                }
                else
                {
                    m_TiaPortal = new TiaPortal(TiaPortalMode.WithoutUserInterface);
                }

                //注入事件
                m_TiaPortal.Confirmation += Confirmation_Event;
                m_TiaPortal.Disposed += Disposed_Event;


                // Set only after the portal is built and both handlers are attached, so a throw
                // before this point leaves the flag false and returns 1.
                m_TiaStarted = true;
                return 0;
            }
            catch (Exception exception)
            {
                return 1;
            }
        }

        public int DisposeTIA()
        {
            try
            {

                // When no portal was started, or on a second call, nothing is disposed and 0 is
                // still returned.
                if (m_TiaStarted)
                {
                    m_TiaPortal.Dispose();

                    m_TiaPortal = null;
                    m_TiaStarted = false;
                }
                return 0;
            }
            catch (Exception exception)
            {
                return 1;
            }
        }

        //打开项目
        public int OpenProject(string ProjectPath)
        {
            try
            {
                // Without a prior StartTIA, m_TiaPortal is null, and the resulting exception is
                // caught below and returns 1.
                m_Project = m_TiaPortal.Projects.Open(ProjectPath);
                return 0;
            }
            catch (Exception exception)
            {
                try
                {
                    string errormessage = exception.ToString();
                    // Skips to the first blank line, keeps the block up to the next blank line,
                    // then keeps the line after it. For "A\r\n\r\nB\r\n\r\nC\r\nD" the stored
                    // error is "B\r\nC". If a blank line is missing, Substring throws and the
                    // error becomes empty.
                    errormessage = errormessage.Substring(errormessage.IndexOf("\r\n\r\n") + 4);
                    string firstPart = errormessage.Substring(0, errormessage.IndexOf("\r\n\r\n"));
                    errormessage = errormessage.Substring(errormessage.IndexOf("\r\n\r\n") + 4);
                    string secondPart = errormessage.Substring(0, errormessage.IndexOf("\r\n"));
                    m_LastTiaError = firstPart + "\r\n" + secondPart;
                }
                catch (Exception exception1)
                {
                    m_LastTiaError = "";
                }

                return 1;
            }
        }

        //关闭项目
        public int CloseProject()
        {
            try
            {
                // If no project was opened, m_Project is null and the call returns 1.
                m_Project.Close();
                return 0;
            }
            catch (Exception exception)
            {
                return 1;
            }
        }

        //获取项目站点列表(输出字符串）
        public string GetStationList()
        {
            string StationList = "";

            try
            {
                foreach (Device device in m_Project.Devices)
                {
                    ItemClass deviceItem = new ItemClass();
                    deviceItem.ItemData = device;

                    // Devices whose subtype contains "sinamics", in any letter case, are skipped.
                    if (device.Subtype.ToLowerInvariant().Contains("sinamics") == false)//如果是硬件，非传动
                    {
                        deviceItem.SubItem = OpennessHelper.GetSubDeviceItemsFromDevice(device);
                        var target = OpennessHelper.GetTarget(deviceItem.ItemData);
                        // Only controller targets count, and a device whose subtype is exactly
                        // "PC.Rack" is excluded.
                        if (target is ControllerTarget && deviceItem.ItemData.Subtype != "PC.Rack")
                        {
                            ControllerTarget controllerTarget = target as ControllerTarget;
                            // Each name is wrapped in angle brackets with no separator, so
                            // controllers PLC_1 and PLC_2 give "<PLC_1><PLC_2>".
                            StationList += "<" + controllerTarget.Name + ">";
                        }
                    }
                
                }
                return StationList;
            }
            catch (Exception ex)
            {
                // A failure part way through discards any stations already collected.
                StationList = "";
                return StationList;
            }
        }

        //获取项目站点列表个数(输出整数）
        public int GetStationListLength()
        {
            string StationList = "";

            try
            {
                foreach (Device device in m_Project.Devices)
                {
                    ItemClass deviceItem = new ItemClass();
                    deviceItem.ItemData = device;

                    if (device.Subtype.ToLowerInvariant().Contains("sinamics") == false)//如果是硬件，非传动
                    {
                        deviceItem.SubItem = OpennessHelper.GetSubDeviceItemsFromDevice(device);
                        var target = OpennessHelper.GetTarget(deviceItem.ItemData);
                        if (target is ControllerTarget && deviceItem.ItemData.Subtype != "PC.Rack")
                        {
                            ControllerTarget controllerTarget = target as ControllerTarget;
                            StationList += "<" + controllerTarget.Name + ">";
                        }
                    }

                }
                // Returns the character length of the string, not the number of stations:
                // "<PLC_1><PLC_2>" gives 14.
                return StationList.Length;
            }
            catch (Exception ex)
            {
                StationList = "";
                // A failure returns 0, the same result as a project with no matching stations.
                return StationList.Length;
            }
        }
    }
}
