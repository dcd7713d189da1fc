/*
 * Declares the Directory subsystem's entry store, hidden from COM by ComVisible(false), with no
 * routing given on any event. Most entry and attribute operations come in two overloads on
 * adjacent codes. The first addresses the entry by DN plus a context ID; the second addresses it
 * by UID with no context ID. BindLDAP returns that context ID, cid, for a context name, and the DN
 * overloads, Search and the change-tracking calls take it back. Entry and attribute values travel
 * as raw byte arrays.
 */
using System;
using System.Runtime.InteropServices;
namespace Obrotro.IMA.SubSystems
{
    [ComVisible(false)]
    [SubSystemInterface(SubSystemId.Directory)]
    public interface IPersistentStore
    {
        [EventHandler(0x0040)]
        IMAResult BindLDAP(string contextName, out uint cid);

        [EventHandler(0x0043)]
        IMAResult RegObjectClass(string className, ushort uidType, ushort subsystemId, Byte[] definition);

        /// <summary>
        /// AddEntry has no UID overload; the new entry's UID comes back in uid. notifySubscribers
        /// is a uint here, as in the other writes.
        /// </summary>
        [EventHandler(0x0045)]
        IMAResult AddEntry(string dn, uint cid, Byte dnFlag, UInt32 userData, Byte[] data, out ulong uid, uint notifySubscribers);

        [EventHandler(0x0046)]
        IMAResult DelEntry(string dn, uint cid, uint notifySubscribers);

        [EventHandler(0x0047)]
        IMAResult DelEntry(ulong uid, uint notifySubscribers);

        /// <summary>
        /// The out data sits between dn and cid, the same order as ReadAttribute's DN overload;
        /// readFromCache appears only on ReadEntry and Search.
        /// </summary>
        [EventHandler(0x0048)]
        IMAResult ReadEntry(string dn, out Byte[] data, uint cid, bool readFromCache);

        [EventHandler(0x0049)]
        IMAResult ReadEntry(ulong uid, out Byte[] data, bool readFromCache);

        [EventHandler(0x004A)]
        IMAResult UpdateEntry(string dn, uint cid, Byte[] data, uint notifySubscribers);

        [EventHandler(0x004B)]
        IMAResult UpdateEntry(ulong uid, Byte[] data, uint notifySubscribers);

        [EventHandler(0x004C)]
        IMAResult DoesEntryExist(string dn, uint cid);

        [EventHandler(0x004D)]
        IMAResult DoesEntryExist(ulong uid);
        [EventHandler(0x0050)]
        IMAResult ReadAttribute(string dn, string attrName, out Byte[] data, uint cid);

        [EventHandler(0x0051)]
        IMAResult ReadAttribute(ulong uid, string attrName, out Byte[] data);

        [EventHandler(0x004E)]
        IMAResult UpdateAttribute(string dn, string attrName, Byte[] data, uint cid);

        [EventHandler(0x004F)]
        IMAResult UpdateAttribute(ulong uid, string attrName, Byte[] data);

        [EventHandler(0x0052)]
        IMAResult AddAttributeValue(string dn, uint notifySubscribers, string attrName, uint cid, Byte[] value);

        [EventHandler(0x0053)]
        IMAResult AddAttributeValue(ulong uid, uint notifySubscribers, string attrName, Byte[] value);

        [EventHandler(0x0054)]
        IMAResult DelAttributeValue(string dn, uint notifySubscribers, string attrName, uint cid, Byte[] value);

        [EventHandler(0x0055)]
        IMAResult DelAttributeValue(ulong uid, uint notifySubscribers, string attrName, Byte[] value);

        /// <summary>
        /// Paged by maxNum and startNum, with attrList as one string and all results packed into
        /// resultData; scope is a byte, as in GetContextEntryChangeInfo.
        /// </summary>
        [EventHandler(0x0056)]
        IMAResult Search(
            string baseDN,
            Byte scope,
            string filter,
            uint cid,
            uint maxNum,
            uint startNum,
            string attrList,
            out Byte[] resultData,
            bool readFromCache);
        [EventHandler(0x0041)]
        IMAResult CreateDataContext(string name, string dn);

        [EventHandler(0x0042)]
        IMAResult DestroyDataContext(string name);


        [EventHandler(0x005F)]
        IMAResult GetContextChangeNumber(uint cid, out uint changeNumber);

        [EventHandler(0x0060)]
        IMAResult GetContextEntryChangeInfo(string baseDN, uint cid, Byte scope, string filter, out Byte[] buffer);

        /// <summary>
        /// SetPSOption and SetLHCOption take identical parameters, lhcPSFlag included, and differ
        /// only in event code.
        /// </summary>
        [EventHandler(0x0061)]
        IMAResult SetPSOption(Byte lhcPSFlag, uint optionId, Byte[] data);

        [EventHandler(0x0062)]
        IMAResult SetLHCOption(Byte lhcPSFlag, uint optionId, Byte[] data);
    }
}
