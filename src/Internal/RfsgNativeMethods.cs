/*
 * Holds the P/Invoke binding into the native RFSG driver library that reads information about the
 * sessions open on a resource.
 */
using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal static class RfsgNativeMethods
    {
        /// <summary>
        /// The runtime library the export names as this driver's provider.
        /// </summary>
        public const string DriverRuntimeName = Constants.NativeRfsgDriverDll;

        /// <summary>
        /// Strings are marshalled as ANSI with best-fit mapping off, and the JSON is written into
        /// the caller's byte array of bufferSize bytes.
        /// </summary>
        [DllImport(Constants.NativeRfsgDriverDll, EntryPoint = "niRFSG_GetOpenSessionsInformation", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, BestFitMapping = false, ExactSpelling = true)]
        public static extern int GetOpenSessionsInformation(string resourceName, byte[] json, UInt64 bufferSize, out UInt64 bufferSizeNeeded);
    }
}
