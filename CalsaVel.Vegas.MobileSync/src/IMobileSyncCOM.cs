using System;
using System.Runtime.InteropServices;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// Host-facing COM interface: builds the list of prepared clips in the sync folder.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3E7C2A91-5B64-4D0F-8A1E-6C9B0D2F4A13")]
    public interface IGetListOfFiles
    {
        void Build(out IListOfSyncFiles listOfFilesCOM);
    }

    /// <summary>
    /// Host-facing COM interface: a list of prepared clips, handed out as concatenated sidecar XML.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("4F8D3BA2-6C75-4E10-9B2F-7DAC1E305B24")]
    public interface IListOfSyncFiles
    {
        void Add(String filename);
        void GetAsXML(out string xmlString);
    }
}
