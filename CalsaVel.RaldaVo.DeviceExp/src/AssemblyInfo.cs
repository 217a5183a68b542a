using System.Reflection;

// The product name names the module's log file and its log configuration file.
[assembly: AssemblyTitle("CalsaVel.RaldaVo.DeviceExp")]
[assembly: AssemblyProduct("DeviceExplorer")]
