using System;
using System.Runtime.InteropServices;

namespace TSAddinInCSServer
{
    /// <summary>
    /// P/Invoke wrappers for the RDP channel API (Wtsapi32.dll) and the Citrix channel API
    /// (wfapi.dll). A DLL is loaded on its first call, so a missing wfapi.dll shows up as an
    /// exception at that call.
    /// </summary>
    class WtsApi32
    {// Communcication dll 
        // server coud be also localhost  Handle to a server. Specify WTS_CURRENT_SERVER_HANDLE to open a handle to the local server.
        // sessionID Specifies the Remote desktop session in which to open the virtual channel. This parameter can be WTS_CURRENT_SESSION. 
        // virtualName The Virtual Channel name.
        // If the function succeeds, the return value is a handle to the open virtual channel. Otherwise, NULL is returned and the caller should use GetLastError to retrieve extended error information.
        [DllImport("Wtsapi32.dll")]
        public static extern IntPtr WTSVirtualChannelOpen(IntPtr server, Int32 sessionId, [MarshalAs(UnmanagedType.LPStr)] string virtualName);

        /// <summary>
        /// No CharSet is given, so the name marshals as ANSI, the same as the LPStr on the RDP
        /// open.
        /// </summary>
        [DllImport("wfapi.dll", SetLastError = true)]
        public static extern IntPtr WFVirtualChannelOpen(IntPtr serverHandle, int sessionId, string virtualName);

        // channelHandle A handle to a virtual channel opened by the WTSVirtualChannelOpen function. This handle must have write access.
        // data A pointer to the buffer to write to the virtual channel.
        // Length The length, in bytes, of the buffer pointed to by Buffer, that is, the number of bytes to write to the virtual channel.
        // bytesWritten Pointer to a variable that receives the number of bytes actually written, or 0 if an error occurs.
        // If the function succeeds, the return value is TRUE.  If the function fails, the return value is FALSE
        [DllImport("Wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSVirtualChannelWrite(IntPtr channelHandle, Byte[] data, Int32 length, ref Int32 bytesWritten);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a false return.
        /// The RDP open and close declare no SetLastError, so their codes cannot be read that way.
        /// </summary>
        [DllImport("wfapi.dll", SetLastError = true)]
        internal static extern bool WFVirtualChannelWrite(IntPtr channelHandle, Byte[] data, Int32 bufferSize, ref Int32 bytesWritten);

        // A handle to a virtual channel opened by the WTSVirtualChannelOpen function.
        // TimeOut Timeout in milliseconds
        // data Pointer to the buffer to receive data from the virtual channel.
        // Length The length, in bytes, of the buffer pointed to by Buffer, that is, the number of bytes to read from the virtual channel.
        // bytesReaded Pointer to a variable that receives the number of bytes read, or 0 if an error occurs.
        // If the function succeeds, the return value is TRUE.  If the function fails, the return value is FALSE.
        [DllImport("Wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSVirtualChannelRead(IntPtr channelHandle, Int32 TimeOut, Byte[] data, Int32 length, ref Int32 bytesReaded);

        // channelHandle A handle to a virtual channel opened by the WTSVirtualChannelOpen function. This handle must have read access.
        // If the function succeeds, the return value is TRUE. If the function fails, the return value is FALSE
        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSVirtualChannelClose(IntPtr channelHandle);

        // Purges data waiting to be written to the virtual channel.
        // A handle to a virtual channel opened by the WTSVirtualChannelOpen function.
        // The channel handle must have write access.
        // If the function succeeds, the return value is TRUE.  If the function fails, the return value is FALSE.
        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSVirtualChannelPurgeOutput(IntPtr channelHandle);

        // Purges data contained in the input buffer of the specified virtual channel.
        //A handle to a virtual channel opened by the WTSVirtualChannelOpen function.
        // The channel handle must have read access.
        // If the function succeeds, the return value is TRUE.  If the function fails, the return value is FALSE.
        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSVirtualChannelPurgeInput(IntPtr channelHandle);
    }
}
