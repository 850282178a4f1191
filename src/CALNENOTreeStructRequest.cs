/*
 * Client side of the tree structure commands. It loads all tree entries of one object type, and it
 * adds, updates or deletes single entries; each entry links an item to a parent at a position,
 * with flags and a tag. Every method returns false at once for an invalid session. Otherwise it
 * opens a TreeStruct request with its command and writes the payload. Loading takes two steps:
 * BeginTreeLoad opens the request, then GetNextTreeEntry returns one entry per call until it gives
 * null.
 */
using System;
using System.Net;

namespace GarteTia;

// Klasse: CALNENOTreeStructRequest
internal class CALNENOTreeStructRequest : CALNENORequest
{
    #region ctor

    /// <param name="servEndPoint">Endpunkt des Messengerservers</param>
    public CALNENOTreeStructRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        : base(sessionInfo, servEndPoint)
    { }

    #endregion ctor

    #region Methoden (fuer Client zugaenglich)

    /// <summary>
    /// Sends only the type id and reads nothing; GetNextTreeEntry collects the reply.
    /// </summary>
    public bool BeginTreeLoad(int objectTypeId)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeStruct, (int)CALNENOTreeStructRequestCommands.LoadTree, false);
            WriteInt32(objectTypeId);
            ret = true;
        }
        return ret;
    }

    public CALNENOTreeEntry GetNextTreeEntry()
    {
        CALNENOTreeEntry treeEntry = null;
        // Another reply block is fetched only when the current one is exhausted. If no data
        // follows, the list has ended.
        if (!DataIn.DataAvailable())
        {
            ReadData();
        }

        if (DataIn.DataAvailable())
        {
            try
            {
                // Reads eight fields in a fixed wire order. A failed read returns null, which
                // callers cannot tell apart from the end of the list.
                treeEntry = new CALNENOTreeEntry();
                treeEntry.Id = DataIn.ReadInt64();
                treeEntry.TreeTypeId = (CALNENOUserObjectType)DataIn.ReadInt32();
                treeEntry.ItemId = DataIn.ReadInt64();
                treeEntry.ItemTypeId = (CALNENOTreeEntryType)DataIn.ReadInt32();
                treeEntry.ParentId = DataIn.ReadInt64();
                treeEntry.Position = DataIn.ReadInt32();
                treeEntry.Flags = (CALNENOTreeAttribute)DataIn.ReadInt32();
                treeEntry.Tag = DataIn.ReadInt64();
            }
            catch (Exception)
            {
                return null;
            }
        }
        return treeEntry;
    }
    /// <summary>
    /// TreeEntry hinzufuegen
    /// </summary>
    /// <param name="treeEntry">TreeEntry</param>
    public bool AddTreeEntry(ref CALNENOTreeEntry treeEntry)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeStruct, (int)CALNENOTreeStructRequestCommands.AddTreeEntry, false);
            // Id is not sent, because the reply supplies it. The other seven fields go out in the
            // same order GetNextTreeEntry reads them, with Flags written as unsigned.
            DataOut.WriteInt32((int)treeEntry.TreeTypeId);
            DataOut.WriteInt64(treeEntry.ItemId);
            DataOut.WriteInt32((int)treeEntry.ItemTypeId);
            DataOut.WriteInt64(treeEntry.ParentId);
            DataOut.WriteInt32(treeEntry.Position);
            DataOut.WriteUInt32((uint)treeEntry.Flags);
            DataOut.WriteInt64(treeEntry.Tag);
            WriteData();
            // A positive reply is the new entry id and is stored on the caller's object, so 7 sets
            // Id to 7. A reply of zero or less returns false and leaves Id unchanged.
            long l = ReadInt64();
            ret = l > 0;
            if (ret)
            {
                treeEntry.Id = l;
            }
        }
        return ret;
    }

    /// <summary>
    /// Updatet TreeEntry
    /// </summary>
    /// <param name="treeEntry">TreeEntry</param>
    public bool UpdateTreeEntry(CALNENOTreeEntry treeEntry)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeStruct, (int)CALNENOTreeStructRequestCommands.UpdateTreeEntry, false);
            // Sends the Id first, then the same seven fields as AddTreeEntry. A reply of 0 means
            // success.
            DataOut.WriteInt64(treeEntry.Id);
            DataOut.WriteInt32((int)treeEntry.TreeTypeId);
            DataOut.WriteInt64(treeEntry.ItemId);
            DataOut.WriteInt32((int)treeEntry.ItemTypeId);
            DataOut.WriteInt64(treeEntry.ParentId);
            DataOut.WriteInt32(treeEntry.Position);
            DataOut.WriteUInt32((uint)treeEntry.Flags);
            DataOut.WriteInt64(treeEntry.Tag);
            WriteData();
            ret = ReadInt64() == 0;
        }
        return ret;
    }

    public bool DeleteTreeEntry(long entryId)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeStruct, (int)CALNENOTreeStructRequestCommands.DeleteTreeEntry, false);
            WriteInt64(entryId);
            // As with update, only a reply of 0 counts as success.
            ret = ReadInt64() == 0;
        }
        return ret;
    }
    #endregion Methoden (fuer Client zugaenglich)
}//class CALNENOTreeStructRequest
