/*
 * Wraps the tree folder commands sent to the server: it loads the folder nodes of one object type,
 * and it adds, updates or deletes a single folder. Each method first checks the session, then
 * opens a TreeFolder request with its command, writes the payload and reads the numeric answer.
 * Loading takes two steps: BeginNodeLoad opens the request, and GetNextNodeEntry is then called
 * once per folder until it returns null.
 */
using System;
using System.Net;

namespace GarteTia;

/// <summary>
/// Class: CALNENOTreeFolderRequest
/// </summary>
internal class CALNENOTreeFolderRequest : CALNENORequest
{
    #region ctor

    /// <param name="servEndPoint">Endpunkt des Messengerservers</param>
    public CALNENOTreeFolderRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        : base(sessionInfo, servEndPoint)
    { }

    #endregion ctor

    #region Methoden (fuer Client zugaenglich)

    /// <summary>
    /// Only opens the request and writes the type id, so GetNextNodeEntry must follow to read the
    /// answer. An invalid session returns false and nothing is sent.
    /// </summary>
    public bool BeginNodeLoad(int objectTypeId)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeFolder, (int)CALNENOTreeNodeRequestCommands.LoadNodes, false);
            WriteInt32(objectTypeId);
            ret = true;
        }
        return ret;
    }

    public CALNENOTreeFolder GetNextNodeEntry()
    {
        CALNENOTreeFolder treeFolder = null;
        // A new reply block is fetched only when the current one is used up. If there is still no
        // data after that, the list has ended and null is returned.
        if (!DataIn.DataAvailable())
        {
            ReadData();
        }
        if (DataIn.DataAvailable())
        {
            try
            {
                // Field order follows the wire record: a 64-bit id, a fixed-size name, then a
                // 32-bit type. A read failure returns null, just like the end of the list.
                treeFolder = new CALNENOTreeFolder();
                treeFolder.NodeId = DataIn.ReadInt64();
                treeFolder.Name = DataIn.ReadString(CALNENOConstant.TreeFolderNameSize);
                treeFolder.TreeType = (CALNENOUserObjectType)DataIn.ReadInt32();
            }
            catch (Exception)
            {
                treeFolder = null;
            }
        }
        return treeFolder;
    }
    /// <summary>
    /// TreeFolder hinzufuegen
    /// </summary>
    /// <param name="treeFolder">TreeFolder</param>
    public bool AddTreeFolder(ref CALNENOTreeFolder treeFolder)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeFolder, (int)CALNENOTreeNodeRequestCommands.AddTreeNode, false);
            DataOut.WriteString(treeFolder.Name);
            DataOut.WriteInt32((int)treeFolder.TreeType);
            WriteData();
            // A positive reply is the new node id: 42 sets NodeId to 42 and returns true. A reply
            // of zero or less returns false and leaves NodeId unchanged.
            long l = ReadInt64();
            ret = l > 0;
            if (ret)
            {
                treeFolder.NodeId = l;
            }
        }
        return ret;
    }

    public bool UpdateTreeFolder(CALNENOTreeFolder treeFolder)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeFolder, (int)CALNENOTreeNodeRequestCommands.UpdateTreeNode, false);
            DataOut.WriteInt64(treeFolder.NodeId);
            DataOut.WriteString(treeFolder.Name);
            DataOut.WriteInt32((int)treeFolder.TreeType);
            WriteData();
            // Success here means a reply of exactly 0, not the positive id that AddTreeFolder
            // expects.
            ret = ReadInt64() == 0;
        }
        return ret;
    }

    public bool DeleteTreeNode(long folderId)
    {
        bool ret = false;
        if (SessionInfo.Invalid)
        {
            ret = false;
        }
        else
        {
            OpenRequest(CALNENORequests.TreeFolder, (int)CALNENOTreeNodeRequestCommands.DeleteTreeNode, false);
            WriteInt64(folderId);
            ret = ReadInt64() == 0;
        }
        return ret;
    }
    #endregion Methoden (fuer Client zugaenglich)
}//class CALNENOTreeFolderRequest
