/*
 * Reads one device's bus-reported description through Windows SetupAPI, and reports whether the OS
 * is Windows NT version 6.0 or later. GetBusReportedDescription opens a device information set
 * filtered by a PnP device ID and takes its first element. It calls SetupDiGetDeviceProperty once
 * to learn the size, allocates that much unmanaged memory and reads the property as a UTF-16
 * string, then frees the memory and the set. The property key comes from a getter that builds it
 * on every read. The P/Invoke declarations and structures below serve only that method.
 * SerialPortMonitor checks IsOSVistaOrHiger before calling it.
 */
using System;
using System.Runtime.InteropServices;

namespace SerialPortTools
{
    /// <summary>
    /// Windows OS Serial Port Device Info
    /// </summary>
    public sealed class SerialPortDeviceInfo
    {
        /// <summary>
        /// Device property keys (PKEY_Device_BusReportedDeviceDesc)
        /// </summary>
        private static DEVPROPKEY DEVPKEY_Device_BusReportedDeviceDesc
        {
            get
            {
                // A new struct is built on each read, and the caller copies it into a local
                // because the native call takes the key by ref.
                return new DEVPROPKEY()
                {
                    pid = 4,
                    fmtid = new Guid(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2)
                };
            }
        }

        /// <summary>
        /// Retrieves the reported description of the device
        /// </summary>
        /// <param name="pnpDeviceId">Pnp Device Id</param>
        /// <returns>Device description or NULL if not found</returns>
        public static string GetBusReportedDescription(string pnpDeviceId)
        {
            // Starts as an empty string, so a device that is found but whose property cannot be
            // read yields "". Null is returned only when the set cannot be created.
            string result = "";

            // The PnP device ID goes in as the Enumerator argument, together with the present,
            // all-classes and device-interface flags, so the set holds only present devices
            // matching that ID.
            IntPtr devInfo = SetupDiGetClassDevs(IntPtr.Zero, pnpDeviceId, IntPtr.Zero, DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_ALLCLASSES | DIGCF.DIGCF_DEVICEINTERFACE);

            // SetupAPI signals failure with INVALID_HANDLE_VALUE (-1). Nothing has been allocated
            // yet, so the method returns at once without destroying a list.
            if (devInfo == (IntPtr)(-1))
                return null;

            SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
            // SetupAPI checks cbSize against the structure size it expects, and the enumerate call
            // fails unless the size is set first.
            data.cbSize = Marshal.SizeOf(data);

            // Index 0 reads only the first matching device. An empty set makes this return false
            // and the result stays "".
            if (SetupDiEnumDeviceInfo(devInfo, 0, ref data))
            {
                DEVPROPKEY propKey = DEVPKEY_Device_BusReportedDeviceDesc;
                int propertyType;
                int outPropertyBufferSize = 0;
                // The first call passes a null buffer and zero size only to receive the required
                // byte count. Its return value is not used.
                SetupDiGetDeviceProperty(devInfo, ref data, ref propKey, out propertyType, IntPtr.Zero, 0, out outPropertyBufferSize, 0);
                // The reported size includes the terminating null of the string, which is what
                // lets PtrToStringUni find the end.
                IntPtr pointer = Marshal.AllocHGlobal(outPropertyBufferSize);

                try
                {
                    if (SetupDiGetDeviceProperty(devInfo, ref data, ref propKey, out propertyType, pointer, outPropertyBufferSize, out outPropertyBufferSize, 0))
                    {
                        // Copies UTF-16 characters up to the first null into a managed string.
                        result = Marshal.PtrToStringUni(pointer);
                    }
                }
                finally
                {
                    // Freeing in finally means an exception while reading the string cannot leak
                    // the unmanaged buffer.
                    Marshal.FreeHGlobal(pointer);
                }
            }

            // Runs on both the found and not-found paths, because the set exists once the -1 check
            // has passed.
            SetupDiDestroyDeviceInfoList(devInfo);
            return result;
        }

        #region Win32 API DLL declarations
        /// <summary>
        /// Returns a structure that identifies a device information element in a device information set. 
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(
            IntPtr DeviceInfoSet,
            uint MemberIndex,
            ref SP_DEVINFO_DATA DeviceInfoData);

        /// <summary>
        /// Returns a handle to a device information set that contains requested device information elements for a local computer 
        /// </summary>
        /// <param name="ClassGuid">PnP class GUID or device interface class GUID.</param>
        /// <param name="Enumerator">Identifies a PnP enumerator.</param>
        /// <param name="hwndParent">Handle of a top-level window.</param>
        /// <param name="Flags">DIGCF flags specifying control options to filter the device information elements that are added to the device information set.</param>
        /// <returns>A handle to a device information set</returns>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(
            IntPtr ClassGuid,
            string Enumerator,
            IntPtr hwndParent,
            DIGCF Flags);

        /// <summary>
        /// Destroys a device information set and frees all associated memory.
        /// </summary>
        /// <param name="DeviceInfoSet">A pointer to the device information set (returned by a previous call to SetupDiGetClassDevs) to delete.</param>
        [DllImport("setupapi.dll")]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        /// <summary>
        /// Retrieves a specified Plug and Play device property.
        /// </summary>
        /// <param name="pDeviceInfoSet">A pointer to the device information set that contains the interface and its underlying device.</param>
        /// <param name="pDeviceInfoData">A pointer to an SP_DEVINFO_DATA structure that defines the device instance for which to retrieve a property.</param>
        /// <param name="propertyKey">Pointer to a DEVPROPKEY structure that specifies the device property key.</param>
        /// <param name="propertyType">Pointer to a DEVPROPTYPE variable that receives the property-data type.</param>
        /// <param name="propertyBuffer">Pointer to a buffer that receives the property data.</param>
        /// <param name="propertyBufferSize">Specifies the size, in bytes, of the PropertyBuffer buffer.</param>
        /// <param name="requiredSize">Pointer to a variable that receives the required size, in bytes, of the PropertyBuffer buffer. </param>
        /// <param name="flags">Reserved for future use.</param>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", SetLastError = true)]
        private static extern bool SetupDiGetDeviceProperty(
            IntPtr pDeviceInfoSet, 
            ref SP_DEVINFO_DATA pDeviceInfoData,
            ref DEVPROPKEY propertyKey,
            out int propertyType,
            IntPtr propertyBuffer,
            int propertyBufferSize,
            out int requiredSize,
            int flags);


        #region Structures
        /// <summary>
        /// An SP_DEVINFO_DATA structure defines a device instance that is a member of a device information set.
        /// </summary>
        private struct SP_DEVINFO_DATA
        {
            /// <summary>Size of the structure, in bytes. </summary>
            public int cbSize;

            /// <summary>GUID of the device setup class to which this device instance belongs. </summary>
            public Guid ClassGuid;

            /// <summary>Handle to the device instance. </summary>
            public UInt32 DevInst;

            /// <summary>For internal use only. </summary>
            public IntPtr Reserved;
        }

        /// <summary>
        /// Device properties are uniquely identified by a well-known DEVPROPKEY structure
        /// </summary>
        private struct DEVPROPKEY
        {
            /// <summary>
            /// A unique GUID that identifies the property.
            /// </summary>
            public Guid fmtid;

            /// <summary>
            /// A property identifier (PID) that uniquely identifies the property within the property set.
            /// </summary>
            public UInt32 pid;
        }
        #endregion

        #region Enumerations
        /// <summary>
        /// Values mirror the SetupAPI DIGCF constants and are combined with bitwise OR when passed
        /// to SetupDiGetClassDevs.
        /// </summary>
        [FlagsAttribute]
        private enum DIGCF : uint
        {
            DIGCF_DEFAULT = 0x00000001,
            DIGCF_PRESENT = 0x00000002,
            DIGCF_ALLCLASSES = 0x00000004,
            DIGCF_PROFILE = 0x00000008,
            DIGCF_DEVICEINTERFACE = 0x00000010,
        }
        #endregion
        #endregion

        /// <summary>
        /// Check if the current Windows System OS version is greater or equal to Windows Vista
        /// </summary>
        public static bool IsOSVistaOrHiger
        {
            get
            {
                // The version must not compare below 6.0. For example, 6.2 passes (CompareTo gives
                // 1) and 5.1 fails (CompareTo gives -1). A non-NT platform fails before the
                // version is looked at.
                return ((Environment.OSVersion.Platform == PlatformID.Win32NT) &&
                        !(Environment.OSVersion.Version.CompareTo(new Version(6, 0)) < 0));
            }
        }
    }
}
