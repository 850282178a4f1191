/*
 * Client side of the user object commands; each object has an id, name, type, tag and an optional
 * data block of any length. Loading takes two steps: a Begin method opens the request, with an
 * optional tag filter, and GetNextObjectEntry is called until it returns null. GetSingleObject
 * does both for one id. The add and update methods write the fixed fields and flush them, send the
 * data block in separately flushed chunks, then read the server's numeric answer. The add methods
 * can also create tree entries for new objects, singly or in bulk.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace GarteTia;

/// <summary>
/// Class: CALNENOUserObjectsRequest
/// </summary>
internal class CALNENOUserObjectsRequest : CALNENORequest
{
    #region ctor

    /// <param name="servEndPoint">Endpunkt des Messengerservers</param>
    public CALNENOUserObjectsRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        : base(sessionInfo, servEndPoint)
    { }

    #endregion ctor

    #region Methoden (fuer Client zugaenglich)

    /// <summary>
    /// When withTag is false the tag argument is ignored and LoadObjects is sent with the type id
    /// only. When it is true, LoadObjectsWithTag is sent and the tag follows the type id. Nothing
    /// is read here.
    /// </summary>
    public bool BeginObjectLoad(int objectTypeId, bool withTag = false, long tag = 0)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else if (withTag == false)
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.LoadObjects, false);
            WriteInt32(objectTypeId);
            ret = true;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.LoadObjectsWithTag, false);
            WriteInt32(objectTypeId);
            WriteInt64(tag);
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Same shape as BeginObjectLoad, but it sends the LoadFullObjects commands.
    /// </summary>
    public bool BeginFullObjectLoad(int objectTypeId, bool withTag = false, long tag = 0)
    {
        bool ret;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else if (withTag == false)
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.LoadFullObjects, false);
            WriteInt32(objectTypeId);
            ret = true;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.LoadFullObjectsWithTag, false);
            WriteInt32(objectTypeId);
            WriteInt64(tag);
            ret = true;
        }
        return ret;
    }

    public CALNENOUserObject GetNextObjectEntry()
    {
        CALNENOUserObject userObject = null;
        // Another reply block is read only when the current one is used up. If none follows, the
        // listing ends with null.
        if (!DataIn.DataAvailable())
        {
            ReadData();
        }

        if (DataIn.DataAvailable())
        {
            try
            {
                userObject = new CALNENOUserObject();
                userObject.Id = DataIn.ReadInt64();
                userObject.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                userObject.ObjectTypeId = (CALNENOUserObjectType)DataIn.ReadInt32();
                userObject.Tag = DataIn.ReadInt64();
                // The fixed fields are followed by a size and, when that size is positive, by a
                // data block spread over further reply blocks.
                int dataSize = DataIn.ReadInt32();
                if (dataSize > 0)
                {
                    userObject.Data = new byte[dataSize];
                    int offset = 0;
                    // Each pass reads a new block and copies its piece in at offset, with
                    // ReadBlobData reporting the piece length. For example, 10000 bytes sent as
                    // pieces of 4000, 4000 and 2000 move offset 0, 4000, 8000, 10000. If any block
                    // cannot be read, the whole object is dropped and null is returned.
                    while (offset < dataSize)
                    {
                        if (!ReadData())
                        {
                            return null;
                        }
                        int length = 0;
                        DataIn.ReadBlobData(userObject.Data, offset, ref length);
                        offset += length;
                    }
                }
            }
            catch (Exception)
            {
                userObject = null;
            }
        }
        return userObject;
    }

    public CALNENOUserObject GetSingleObject(long objectId)
    {
        // Opens the request and writes the id, then reuses GetNextObjectEntry to read the single
        // answer. An invalid session returns null.
        if (SessionInfo.Valid)
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.LoadSingleObject, false);

            WriteInt64(objectId);

            return GetNextObjectEntry();
        }
        return null;
    }

    /// <summary>
    /// UserObject hinzufuegen
    /// </summary>
    /// <param name="userObject">UserObject</param>
    public bool AddUserObject(ref CALNENOUserObject userObject)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.AddObjects, false);
            DataOut.WriteString(userObject.Name);
            DataOut.WriteInt32((int)userObject.ObjectTypeId);
            DataOut.WriteInt64(userObject.Tag);

            // A null Data array is sent as size 0, and no chunks follow.
            int dataSize = 0;
            if (userObject.Data != null)
            {
                dataSize = userObject.Data.Length;
            }
            DataOut.WriteInt32(dataSize);
            // The fixed fields are flushed first, then each chunk is written and flushed in turn.
            // WriteBlobData reports how many bytes it took, and offset advances by that amount.
            WriteData();
            if (dataSize > 0)
            {
                int offset = 0;
                while (offset < dataSize)
                {
                    int length = 0;
                    DataOut.WriteBlobData(userObject.Data, offset, ref length);
                    WriteData();
                    offset += length;
                }
            }
            // A positive reply is the new object id and is stored on the caller's object. A reply
            // of zero or less returns false and leaves Id unchanged.
            long l = ReadInt64();
            ret = l > 0;
            if (ret)
            {
                userObject.Id = l;
            }
        }
        return ret;
    }

    /// <summary>
    /// Sends the object and its tree entry in one request. The entry's Id and ItemId are not sent.
    /// On a positive reply the new object id becomes both userObject.Id and treeEntry.ItemId, and a
    /// second reply value is read as treeEntry.Id. On failure neither object changes.
    /// </summary>
    public bool AddUserObjectAndTree(ref CALNENOUserObject userObject, ref CALNENOTreeEntry treeEntry)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.AddObjectAndTree, false);
            
            //Userobject-Nutz-Informationsbereich
            DataOut.WriteString(userObject.Name);
            DataOut.WriteInt32((int)userObject.ObjectTypeId);
            DataOut.WriteInt64(userObject.Tag);

            int dataSize = 0;
            if (userObject.Data != null)
            {
                dataSize = userObject.Data.Length;
            }
            DataOut.WriteInt32(dataSize);
            WriteData();
            if (dataSize > 0)
            {
                int offset = 0;
                while (offset < dataSize)
                {
                    int length = 0;
                    DataOut.WriteBlobData(userObject.Data, offset, ref length);
                    WriteData();
                    offset += length;
                }
            }

            //Treeentry-Nutz-Daten
            DataOut.WriteInt32((int)treeEntry.TreeTypeId);
            DataOut.WriteInt32((int)treeEntry.ItemTypeId);
            DataOut.WriteInt64(treeEntry.ParentId);
            DataOut.WriteInt32(treeEntry.Position);
            DataOut.WriteUInt32((uint)treeEntry.Flags);
            DataOut.WriteInt64(treeEntry.Tag);
            WriteData();

            long l = ReadInt64();
            if (l > 0)
            {
                ret = true;
                userObject.Id = l;
                treeEntry.ItemId = userObject.Id;
                treeEntry.Id = ReadInt64();
            }
        }
        return ret;
    }

    /// <summary>
    /// Bulk form. The two lists are paired by index, so treeEntryList needs at least as many items
    /// as userObjectList. After the count, each pair is written as in the single form, with the
    /// data chunked the same way.
    /// </summary>
    public bool AddUserObjectAndTree(List<CALNENOUserObject> userObjectList, List<CALNENOTreeEntry> treeEntryList)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.AddObjectAndTreeBulk, false);
            WriteInt32(userObjectList.Count);
            for (int index = 0; index < userObjectList.Count; index++)
            {
                CALNENOUserObject userObject = userObjectList[index];
                DataOut.WriteString(userObject.Name);
                DataOut.WriteInt32((int)userObject.ObjectTypeId);
                DataOut.WriteInt64(userObject.Tag);

                int dataSize = 0;
                if (userObject.Data != null)
                {
                    dataSize = userObject.Data.Length;
                }
                DataOut.WriteInt32(dataSize);
                WriteData();
                if (dataSize > 0)
                {
                    int offset = 0;
                    while (offset < dataSize)
                    {
                        int length = 0;
                        DataOut.WriteBlobData(userObject.Data, offset, ref length);
                        WriteData();
                        offset += length;
                    }
                }
                CALNENOTreeEntry treeEntry = treeEntryList[index];
                DataOut.WriteInt32((int)treeEntry.TreeTypeId);
                DataOut.WriteInt32((int)treeEntry.ItemTypeId);
                DataOut.WriteInt64(treeEntry.ParentId);
                DataOut.WriteInt32(treeEntry.Position);
                DataOut.WriteUInt32((uint)treeEntry.Flags);
                DataOut.WriteInt64(treeEntry.Tag);
                WriteData();
            }

            // The answer holds one record per object: an index into the lists, then the object id
            // and the tree entry id. Records are matched by that index, not by arrival order, so a
            // record 1, 55, 90 sets the second object's Id to 55 and the second entry's Id to 90.
            for (int i = 0; i < userObjectList.Count; i++)
            {
                int j = ReadInt32();
                CALNENOUserObject userObject = userObjectList[j];
                userObject.Id = ReadInt64();
                CALNENOTreeEntry treeEntry = treeEntryList[j];
                treeEntry.Id = ReadInt64();
            }
            // True is returned once all records are read; the ids themselves are not checked. An
            // empty list writes a count of 0, reads nothing and returns true.
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Updatet Nutzobjekt
    /// </summary>
    /// <param name="userObject">NutzObjekt</param>
    public bool UpdateUserObject(CALNENOUserObject userObject)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            // Writes the Id, then the same fields and chunked data as AddUserObject. The update
            // succeeds only on a reply of 0.
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.UpdateObjects, false);
            DataOut.WriteInt64(userObject.Id);
            DataOut.WriteString(userObject.Name);
            DataOut.WriteInt32((int)userObject.ObjectTypeId);
            DataOut.WriteInt64(userObject.Tag);
            int dataSize = 0;
            if (userObject.Data != null)
            {
                dataSize = userObject.Data.Length;
            }
            DataOut.WriteInt32(dataSize);
            WriteData();
            if (dataSize > 0)
            {
                int offset = 0;
                while (offset < dataSize)
                {
                    int length = 0;
                    DataOut.WriteBlobData(userObject.Data, offset, ref length);
                    WriteData();
                    offset += length;
                }
            }
            ret = ReadInt64() == 0;
        }
        return ret;
    }

    /// <summary>
    /// Sends only the id and the new name with the RenameObject command. Success is a reply of 0.
    /// </summary>
    public bool UpdateUserObject(long objectId, string name)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.RenameObject, false);
            DataOut.WriteInt64(objectId);
            DataOut.WriteString(name);
            WriteData();
            ret = ReadInt64() == 0;
        }
        return ret;
    }
    /// <summary>
    /// Sends only the id and the new tag with UpdateObjectTag. Success is a reply of 0.
    /// </summary>
    public bool UpdateUserObject(long objectId, long tag)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.UpdateObjectTag, false);
            DataOut.WriteInt64(objectId);
            DataOut.WriteInt64(tag);
            WriteData();
            ret = ReadInt64() == 0;
        }
        return ret;
    }

    public bool DeleteUserObject(long objectId)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.UserObjects, (int)CALNENOUserObjectsRequestCommands.DeleteObjects, false);
            WriteInt64(objectId);
            // Deletion likewise succeeds only on a reply of 0.
            ret = ReadInt64() == 0;
        }
        return ret;
    }
    #endregion Methoden (fuer Client zugaenglich)
}//class CALNENOUserObjectsRequest
