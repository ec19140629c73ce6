/*
 * Creates a Windows system restore point through WMI. It binds to the SystemRestore class in the
 * local machine's root\default namespace, fills the CreateRestorePoint method's input parameters
 * from the arguments and invokes the method.
 */
using System.Management;
using System.Windows.Forms;

namespace SyteVia.Common
{
    /// <summary>
    /// System tasks
    /// </summary>
    public static class SystemUtility
    {
        public static void CreateRestorePoint(string description, int restorePointType,
            int eventType)
        {
            var scope = new ManagementScope
            {
                Path = new ManagementPath(@"\\.\root\default")
            };

            var managementPath = new ManagementPath("SystemRestore");
            var options = new ObjectGetOptions();
            var managementClass = new ManagementClass(scope, managementPath, options);

            var methodParams = managementClass.GetMethodParameters("CreateRestorePoint");

            // These names must match the WMI method's input parameter names exactly. The type and
            // event codes are passed through without checks.
            methodParams["Description"] = description;
            methodParams["RestorePointType"] = restorePointType;
            methodParams["EventType"] = eventType;

            managementClass.InvokeMethod("CreateRestorePoint", methodParams, null);
        }
    }
}
