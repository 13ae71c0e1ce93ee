namespace EvbeNia.DataManagement
{
    using UnityEngine;
    using System.Collections.Generic;
    using EvbeNia.LGJSON;
    using System;

    /// <summary>
    /// Searching, Writing, and Reading Values from the Runtime tree! Welcome.
    /// 
    /// BFS - Breadth First Search - the search type implemented here.
    /// </summary>
    public partial class LgRuntimeVars
    {
        /// <summary>
        /// Performs a breadth first search in the JSONObject tree to find the object level object with the Name field set to 
        /// nameFieldValue.
        /// </summary>
        private JSONObject BFS_FindObjectWithNameField(string nameFieldValue, JSONObject startNode)
        {
            bfsQueue.Enqueue(startNode);//  start searching at the passed node
            // Matching is case-insensitive on both sides; the query is lowercased once here.
            bfsName = nameFieldValue.ToLower();
            mustBeNameField = true;
            return BFS_SetNextQueueNode(LgRuntimeVars.BFSType.NAME);
        }//  BFS_FindObjectWithNameField

        private JSONObject BFS_FindObjectWithName(string objectName, JSONObject startNode)
        {
            bfsQueue.Enqueue(startNode);//  start searching at the passed node
            bfsName = objectName.ToLower();
            mustBeNameField = false;
            return BFS_SetNextQueueNode(LgRuntimeVars.BFSType.NAME);
        }//  BFS_FindObjectWithName

        /// <summary>
        /// This method will dequeue the next item in the search and determine what to do with it based on the 
        /// searchType and the most recent (next queued node) state. It will search subsequent children 
        /// based on the search criteria [ bool result = false then get more children(if req'd) with the results from the method(s) 
        /// called in this conditional ] and the current state [ analyze at node or analyze at children??? ]
        /// </summary>
        private JSONObject BFS_SetNextQueueNode(LgRuntimeVars.BFSType searchType)
        {
            JSONObject returnVal = null;
            switch (searchType)
            {
                case LgRuntimeVars.BFSType.NAME:
                    while(returnVal == null  && bfsQueue.Count > 0)
                    {
                        returnVal = BFS_SearchQueuedNodeForName(bfsQueue.Dequeue());
                    }//  while we don't have the result we're looking for in returnVal, search the next node for the name
                    break;
            }//  search type switch

            // The queue and name are reset after every search, including one that finds nothing,
            // so the next search starts clean.
            bfsQueue.Clear();
            bfsName = string.Empty;

            return returnVal;
        }//  Queue Search Results


        /// <summary>
        /// Searches the currently dequeued node for the name and returns the value.
        /// 
        /// If we're looking for a Name field we return the containing node
        /// the second time through (and we already found the name)
        /// </summary>
        private JSONObject BFS_SearchQueuedNodeForName(JSONObject nodeToSearch)
        {
            if(nodeToSearch.type == JSONObject.Type.STRING)
            {
                if(nodeToSearch.str.ToLower() == bfsName)
                {
                    if(mustBeNameField == true)
                    {
                        JSONObject backNode = nodeToSearch.parent;
                        // A string that equals the query only counts when it sits under a "Name"
                        // key of its parent; the key match itself is case-sensitive.
                        for (int i = 0; i < backNode.keys.Count; i++)
                        {
                            if (backNode.keys[i].ToString() == "Name" &&
                               ((JSONObject)backNode.list[i]).str.ToLower() == bfsName)
                            {
                                return backNode;
                            }//  if it's namefield and it's the value we are looking for - return it! hoorah!
                        }//  for each node in the back node
                    }
                    else
                    {
                        // A plain name search that hits a string value returns the object that
                        // holds that value, not the string node.
                        return nodeToSearch.parent;
                    }
                }//  if it's the str val we're looking for...
            }//  if NODE is a string...

            // Keys are checked before any children are queued, so a match one level down beats
            // every deeper match.
            for(int i = 0; i < nodeToSearch.keys.Count; i++)
            {
                // Key matches are skipped in name-field mode, where only Name values count.
                if(nodeToSearch.keys[i].ToString().ToLower() == bfsName && mustBeNameField == false)
                {
                    return (JSONObject)nodeToSearch.list[i];
                }
            }

            foreach(JSONObject obj in nodeToSearch.list)
            {
                bfsQueue.Enqueue(obj);
            }
            return null;
        }//  GetNodeResultsForName


        private JSONObject DFS_GetObjectAtPath(string strPath, JSONObject startNode)
        {
            string[] strings = strPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            dfsPath.Clear();
            // Segments are pushed in reverse so the first path segment is popped first.
            for (int i = (strings.Length - 1); i >= 0; i--)
            {
                dfsPath.Push(strings[i]);
            }
            return DFS_GetObject(startNode);
        }
        private JSONObject DFS_GetObject(JSONObject obj)
        {
            if (dfsPath.Count < 1)
            {
                // All segments have been used up, so this node is the target.
                return obj;
            }

            string[] savedPath = dfsPath.ToArray();
            string searchStr = dfsPath.Pop();
            JSONObject res = null;
            switch (obj.type)
            {
                case JSONObject.Type.ARRAY:
                    foreach (JSONObject j in obj.list)
                    {
                        res = DFS_GetObject(j,searchStr);
                        if (res != null)
                        {
                            break;
                        }
                    }
                    break;
                case JSONObject.Type.BOOL:
                    // Scalars are returned as soon as they are reached, even with path segments
                    // left over.
                    return obj;
                case JSONObject.Type.NULL:
                    break;
                case JSONObject.Type.NUMBER:
                    return obj;
                case JSONObject.Type.OBJECT:
                    for (int i = 0; i < obj.keys.Count; i++)
                    {
                        if (searchStr.ToLower() == obj.keys[i].ToString().ToLower())
                        {
                            res = DFS_GetObject(((JSONObject)obj.list[i]));
                            break;
                        }
                    }
                    if (res == null)
                    {
                        // When no key matches directly, only keys containing "categor", "item" or
                        // "attribute" are searched further.
                        for (int i = 0; i < obj.keys.Count; i++)
                        {
                            //          Try searching through other fields...
                            if (obj.keys[i].ToString().ToLower().Contains("categor"))
                            {
                                res = DFS_GetObject(((JSONObject)obj.list[i]), searchStr);
                                if (res != null)
                                {
                                    break;
                                }
                            }
                            else if (obj.keys[i].ToString().ToLower().Contains("item"))
                            {
                                res = DFS_GetObject(((JSONObject)obj.list[i]), searchStr);
                                if (res != null)
                                {
                                    break;
                                }
                            }
                            else if (obj.keys[i].ToString().ToLower().Contains("attribute"))
                            {
                                res = DFS_GetObject(((JSONObject)obj.list[i]), searchStr);
                                if (res != null)
                                {
                                    break;
                                }
                            }//  find the key that actually contains our path indicator we want...
                        }
                    }//  if res is still null
                    break;
                case JSONObject.Type.STRING:
                    return obj;
            }
            if (res == null)
            {
                DFS_RestorePath(savedPath);
            }
            return res;
        }//  Gets the full object path with the access path seperated by '/'

        private void DFS_RestorePath(string[] savedPath)
        {
            dfsPath.Clear();
            for (int i = savedPath.Length - 1; i >= 0; i--)
            {
                dfsPath.Push(savedPath[i]);
            }
        }

        private JSONObject DFS_GetObject(JSONObject obj, string name)
        {
            string[] savedPath = dfsPath.ToArray();
            JSONObject res = null;
            switch (obj.type)
            {
                case JSONObject.Type.ARRAY:
                    foreach (JSONObject j in obj.list)
                    {
                        res = DFS_GetObject(j, name);
                        if (res != null)
                        {
                            break;
                        }
                    }
                    break;
                case JSONObject.Type.BOOL:
                    return obj;
                case JSONObject.Type.NULL:
                    return null;
                case JSONObject.Type.NUMBER:
                    return obj;
                case JSONObject.Type.OBJECT:
                        for (int i = 0; i < obj.keys.Count; i++)
                        {
                            string key = obj.keys[i].ToString();
                            if (name.ToLower() == key.ToLower())
                            {
                                // When a key matches, the search goes on with the next path
                                // segment from that child.
                                res = DFS_GetObject((JSONObject)obj.list[i]);
                                break;
                            }
                            if(obj.list[i] != null)
                            {
                                JSONObject child = ((JSONObject)obj.list[i]);
                                if (child.type == JSONObject.Type.STRING
                                    && child.str.ToLower() == name.ToLower())
                                {
                                    // When a value matches, the containing object continues with
                                    // the next segment.
                                    res = DFS_GetObject(obj);
                                    break;
                                }
                            }//  if the child is NOT null... 
                        }
                    break;
                case JSONObject.Type.STRING:
                    return obj;
            }
            if (res == null)
            {
                DFS_RestorePath(savedPath);
            }
            return res;
        }

        internal void TestAddStringValueToNode(string nodeName, string value)
        {
            JSONObject node = BFS_FindObjectWithName(nodeName, Root);
            DebugAssert(node != null, "Could not find node p in TestAddStringValueToNode. p: " + nodeName);
            node.str = value;
        }

        /// <summary>
        /// Not for production - find the string value of the node found by BFS
        /// </summary>
        internal string TestGetStringValueOfNode(string nodeName)
        {
            JSONObject node = BFS_FindObjectWithName(nodeName, Root);
            DebugAssert(node != null, "Could not find node p in TestGetStringValueOfNode. p: " + nodeName);
            return node.str;
        }

        internal int TestNodeCount()
        {
            return GetNodeCount(Root);
        }

        /// <summary>
        /// Counts the node plus every node below it; a leaf counts as 1.
        /// </summary>
        private int GetNodeCount(JSONObject node)
        {
            int total = 1;
            foreach(JSONObject o in node.list)
            {
                total += GetNodeCount(o);
            }

            return total;
        }

        internal JSONObject TestFindObjectWithName(string name)
        {
            return BFS_FindObjectWithName(name, Root);
        }


        internal void TestRemoveBranch(string nodeName)
        {
            JSONObject branch = BFS_FindObjectWithName(nodeName, Root);
            DebugAssert(branch != null, "Could not find node p in TestRemoveBranch. p: " + nodeName);
            JSONObject branchParent = branch.parent;
            DebugAssert(branchParent != null, "Could not find the parent of node p in TestRemoveBranch. p: " + nodeName);

            int index = -1;
            for(int i = 0; i < branchParent.keys.Count; i++)
            {
                if(branchParent.keys[i].ToString() == nodeName)
                {
                    index = i;
                }
            }

            DebugAssert(index != -1, "Did not find the corresponding index for node p: "+nodeName);
            branchParent.keys.RemoveAt(index);
            branchParent.list.RemoveAt(index);
        }
    }
}
