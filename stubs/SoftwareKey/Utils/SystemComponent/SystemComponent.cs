// Stands in for com.softwarekey.Client.Utils.SystemComponent (system information, virtual machine check) of the
// SoftwareKey licence client.
using System;
using System.IO;

namespace com.softwarekey.Client.Utils.SystemComponent
{
    public enum VirtualMachineType
    {
        None,
        VMware,
        VirtualBox,
        HyperV,
        Xen,
        Kvm,
        Qemu,
        Other
    }

    /// <summary>
    /// Firmware and processor facts of the running system, read where the system publishes them.
    /// </summary>
    public class SystemComponentInformation
    {
        public SystemComponentInformation()
        {
            Manufacturer = ReadText("/sys/class/dmi/id/sys_vendor");
            ProductName = ReadText("/sys/class/dmi/id/product_name");
            var cpuInfo = ReadText("/proc/cpuinfo");
            HasHypervisor = cpuInfo.IndexOf(" hypervisor", StringComparison.Ordinal) >= 0;
        }

        public string Manufacturer { get; private set; }

        public string ProductName { get; private set; }

        public bool HasHypervisor { get; private set; }

        private static string ReadText(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Tells whether the system is a virtual machine. Validate is true for a physical system.
    /// </summary>
    public class VirtualMachineValidation
    {
        private readonly SystemComponentInformation information;

        public VirtualMachineValidation(SystemComponentInformation information)
        {
            this.information = information;
        }

        public bool IsVirtual { get; private set; }

        public VirtualMachineType Type { get; private set; }

        public bool Validate()
        {
            var text = (information.Manufacturer + " " + information.ProductName).ToLowerInvariant();
            if (text.Contains("vmware")) Type = VirtualMachineType.VMware;
            else if (text.Contains("virtualbox") || text.Contains("innotek")) Type = VirtualMachineType.VirtualBox;
            else if (text.Contains("microsoft") && text.Contains("virtual")) Type = VirtualMachineType.HyperV;
            else if (text.Contains("xen")) Type = VirtualMachineType.Xen;
            else if (text.Contains("kvm")) Type = VirtualMachineType.Kvm;
            else if (text.Contains("qemu")) Type = VirtualMachineType.Qemu;
            else if (information.HasHypervisor) Type = VirtualMachineType.Other;
            else Type = VirtualMachineType.None;

            IsVirtual = Type != VirtualMachineType.None;
            return !IsVirtual;
        }
    }
}
