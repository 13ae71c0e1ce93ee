namespace EvbeNia.DataManagement
{
    using UnityEngine;
    using EvbeNia.LGJSON;
    using System.Collections.Generic;
    using System;

    public partial class LgRuntimeVars : LgBaseClass
    {
        /// <summary>
        /// Adds an empty branch to the runtime tree.
        /// </summary>
        /// <param name="branchName">The name of the branch you'd like to place in the tree.</param>
        internal static void AddBranch(string branchName)
        {
            // Branch names registered before construction are stored with null nodes; CreateTree
            // or LoadTree fills them in later.
            if(OnlyInstance == null)//  if this function is called BEFORE the RuntimeVars object is instantiated..
            {
                if(Branches == null)
                {
                    Branches = new Dictionary<string, JSONObject>();
                }
                if(Branches.ContainsKey(branchName) == false)
                {
                    Branches.Add(branchName, null);
                }
                //  If it already exists, do nothing.
            }
            else//  ELSE IF THE RUNTIME VARS HAS BEEN CONSTRUCTED...
            {
                JSONObject RuntimeVars = OnlyInstance.BFS_FindObjectWithName("RuntimeVars", OnlyInstance.Root);
                DebugAssert(RuntimeVars != null, "Could not find RuntimeVars inside a constructed Runtime tree??");

                JSONObject branchNode = OnlyInstance.BFS_FindObjectWithName(branchName, RuntimeVars);
                // A branch found in Root but not yet known is adopted with its existing content;
                // it is not cleared.
                if(Branches.ContainsKey(branchName) == false)//  We don't know about this branch...
                {
                    if(branchNode == null)
                    {
                        branchNode = RuntimeVars.AddFieldAndReturn(branchName, new JSONObject(JSONObject.Type.ARRAY));
                    }
                    DebugAssert(branchNode != null, "Was unable to find or add obejct to the runtime vars in the tree");
                    Branches.Add(branchName, branchNode);
                }//  If we don't already have the branch in our list..
                //  BRANCHES CONTAINS THE BRANCHNAME:
                else if(branchNode == null) // branch node is null, but our branches has the branch name... odd...
                {
                    RuntimeVars.AddField(branchName, Branches[branchName]);
                }
                else // branchNode exists AND our branches has the branch name, so clear the node and move on...
                { 
                    // A branch that is both known and present is emptied, so calling AddBranch
                    // again on a live branch wipes its instances.
                    branchNode.Clear();
                    branchNode = Branches[branchName];
                }
            }
        }

        /// <summary>
        /// Removes the JSON node with the name passed in if it exists.
        /// </summary>
        internal static void RemoveBranchFromTree(string branchName)
        {
            JSONObject branch = GetBranchNode(branchName);
            if(branch != null)
            {
                JSONObject parent = branch.parent;
                // Keys and list are parallel, so the same index must be removed from both; the
                // entry is found by reference.
                for (int i = 0; i < parent.list.Count; i++)
                {
                    if (parent.list[i] == (object)branch)
                    {
                        parent.list.RemoveAt(i);
                        parent.keys.RemoveAt(i);
                        break;
                    }
                }//  for each element in the parent, search for the branch and remove it...
            }//  if the branch exists ...
        }//  RemoveBranchFromTree

        internal static int Branch_ObjectCount(string branchName)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            int returnVal = 0;
            // A known branch is counted through its cached node; otherwise the first node in the
            // whole tree with that name is counted.
            if(Branches.ContainsKey(branchName) && Branches[branchName] != null)
            {
                returnVal = Branches[branchName].list.Count;
            }
            else
            {
                JSONObject searchGroup = OnlyInstance.BFS_FindObjectWithName(branchName, OnlyInstance.Root);
                if(searchGroup != null)
                {
                    returnVal = searchGroup.list.Count;
                }
            }
            return returnVal;
        }//  Branch_Instance_Count

        #region Converting from double value to a type passed in
        internal static T ConvertFromDouble<T>(double valueToConvert)
        {
            T returnVal;
            returnVal = default(T);

            // The switch is keyed on the simple type name, so only these five numeric types and
            // string convert; any other T returns default(T) with a warning.
            switch (typeof(T).Name)
            {
                case "Single":
                    returnVal = (T)System.Convert.ChangeType(System.Convert.ToSingle(valueToConvert), typeof(T));
                    break;
                case "Double":
                    returnVal = (T)System.Convert.ChangeType(valueToConvert, typeof(T));
                    break;
                case "Int32":
                    // Convert.ToInt32 rounds to nearest, with halves going to even: 2.5 becomes 2
                    // and 3.5 becomes 4; values out of range throw OverflowException.
                    returnVal = (T)System.Convert.ChangeType(System.Convert.ToInt32(valueToConvert), typeof(T));
                    break;
                case "Int16":
                    returnVal = (T)System.Convert.ChangeType(System.Convert.ToInt16(valueToConvert), typeof(T));
                    break;
                case "Int64":
                    returnVal = (T)System.Convert.ChangeType(System.Convert.ToInt64(valueToConvert), typeof(T));
                    break;
                case "String":
                    returnVal = (T)System.Convert.ChangeType(valueToConvert.ToString(), typeof(T));
                    break;
                default:
                    DebugLogWarning("Unusual case of type: " + typeof(T).Name);
                    break;
            }//  
            return returnVal;
        }//  raw double value conversion
        #endregion

        /// <summary>
        /// Creates a node for the named instance and adds it to the branch even if it's not the same object type(s) as the other objects in the group.
        /// </summary>
        internal static int Branch_AddInstanceByName(string branchName, string instanceName)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject objectToAdd = new JSONObject(JSONObject.Type.OBJECT);
            // The instance is identified by its "Name" field, which is what the name-field search
            // matches later.
            objectToAdd.AddField("Name", instanceName);

            // Returns the index of the new instance, which is valid for the ByIndex accessors
            // until an entry is removed.
            return OnlyInstance.AddObjectToNode(objectToAdd, branchName);
        }

        internal static bool Branch_ContainsObjectWithName(string branchName, string objectName)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            bool containsObject = false;
            JSONObject searchBranch = GetBranchNode(branchName);
            if(searchBranch != null)
            {
                // This matches a key or a string value anywhere under the branch, not only an
                // instance's Name field.
                if(OnlyInstance.BFS_FindObjectWithName(objectName, searchBranch) != null)
                {
                    containsObject = true;
                }
            }//  if we got our search group ... 

            return containsObject;
        }//  Branch_ContainsObject

        internal static bool Branch_ContainsObjectWithNameField(string branchName, string objectNameField)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            bool containsObject = false;
            JSONObject searchBranch = GetBranchNode(branchName);
            if (searchBranch != null)
            {
                if (OnlyInstance.BFS_FindObjectWithNameField(objectNameField, searchBranch) != null)
                {
                    containsObject = true;
                }
            }//  if we got our search group ... 

            return containsObject;
        }

        //  Returns null if we don't get a reference to the node.. (Right Now)
        internal static JSONObject Branch_GetJsonNodeByName(string branchName, string nodeName)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject returnObj = null;
            JSONObject searchBranch = GetBranchNode(branchName);
            if (searchBranch != null)
            {
                returnObj = OnlyInstance.BFS_FindObjectWithName(nodeName, searchBranch);
            }
            return returnObj;
        }//  GetJsonNode

        //  Gets an item through a serial index into the group ...
        //  Returns null if we don't get a reference to the node.. (Right Now)
        internal static JSONObject Branch_GetJsonNodeByIndex(string branchName, int index)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject returnObj = null;
            JSONObject searchBranch = GetBranchNode(branchName);
            if (searchBranch != null)
            {
                DebugAssert(index >= 0 && index < searchBranch.list.Count, "Invalid index passed into GetJsonNodeByIndex! (index: " + index + ", group: " + branchName + ")");
                returnObj = (JSONObject)searchBranch.list[index];
            }
            return returnObj;
        }//  Branch_GetJsonNodeByIndex

        internal static JSONObject GetBranchNode(string branchName)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject node = null;
            // Falls back to a tree-wide search, so a name that is not a registered branch can
            // still resolve to some other node with that name.
            if(Branches.ContainsKey(branchName) && Branches[branchName] != null)
            {
                node = Branches[branchName];
            }
            else
            {
                node = OnlyInstance.BFS_FindObjectWithName(branchName, OnlyInstance.Root);
            }

            return node;
        }//  GetBranchNode

        internal static bool Branch_TryGetFieldByIndex<T>(string branchName, 
            string fieldName, int instanceIndex, ref T valueOut)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject group = GetBranchNode(branchName);
            DebugAssert(group != null,
                "Could not find group - " + branchName + " - inside of TryGetFieldByIndex! Please make sure the group exists!");
            DebugAssert(instanceIndex >= 0 && instanceIndex < group.list.Count,
                "Bad index passed into TryGetFieldByIndex<T>! (" + instanceIndex + ") in group: " + branchName);

            // The field is searched breadth-first inside the instance; a nested key or string
            // value with the same name can match as well.
            return OnlyInstance.TryGetFieldValue<T>(OnlyInstance.BFS_FindObjectWithName(fieldName, (JSONObject)group.list[instanceIndex]), ref valueOut);
        }//  static & generic Branch_TryGetFieldByIndex

        /// <summary>
        /// Find the branch node by the supplied Branch Name; find the object/instance by searching for the matching instanceName; 
        /// attempt to find the fieldname within the found instance object; make sure that the found object has a value compatible
        /// with the passed type for valueOut ref JSON grossness. Returns false if it failed to update valueOut, true if successfully
        /// updated valueOut.
        /// </summary>
        internal static bool Branch_TryGetFieldByName<T>(string branchName, string fieldName, 
            string instanceName, ref T valueOut)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject group = GetBranchNode(branchName);
            DebugAssert(group != null, "Could not find group - " + branchName + " - inside of TryGetFieldByName! Please make sure the group exists!");

            // Instances are matched on their "Name" field, case-insensitively; the first match in
            // breadth-first order wins.
            JSONObject instance = OnlyInstance.BFS_FindObjectWithNameField(instanceName, group);
            DebugAssert(instance != null, "Could not find instance - " + instanceName + " - inside of TryGetFieldByName! Please make sure the instance in group - " + branchName + " - exists!");

            return OnlyInstance.TryGetFieldValue<T>(OnlyInstance.BFS_FindObjectWithName(fieldName, instance), ref valueOut);
        }//  static & generic Branch_TryGetFieldByName

        /// <summary>
        /// Attempts to get the field from a node.
        /// </summary>
        internal static bool TryGetFieldValueByNameInObject<T>(string fieldName, JSONObject instanceObj, ref T valueOut)
        {
            DebugAssert(instanceObj != null, "Cannot get a field from a null json object!");

            return OnlyInstance.TryGetFieldValue<T>(OnlyInstance.BFS_FindObjectWithName(fieldName, instanceObj), ref valueOut);
        }

        internal static void Branch_SetFieldValueByIndex<T>(string branchName, string fieldName, int instanceIndex, T value)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject group = GetBranchNode(branchName);
            DebugAssert(group != null,
                "Could not find group - " + branchName + " - inside of TryGetFieldByIndex! Please make sure the group exists!");
            DebugAssert(instanceIndex >= 0 && instanceIndex < group.list.Count,
                "Bad index passed into TryGetFieldByIndex<T>! (" + instanceIndex + ") in group: " + branchName);

            OnlyInstance.SetFieldInNode<T>((JSONObject)group.list[instanceIndex], fieldName, value);
        }

        internal static void Branch_SetFieldValueByName<T>(string branchName, string fieldName, string instanceName, T value)
        {
            DebugAssert(OnlyInstance != null, "OnlyInstance is null, instatiate BaRuntime before calling its static functions!");
            JSONObject group = GetBranchNode(branchName);
            DebugAssert(group != null, "Could not find group - " + branchName + " - inside of TryGetFieldByIndex! Please make sure the group exists!");

            // The setter finds the instance by its Name field, the same way the ByName getter does.
            JSONObject instance = OnlyInstance.BFS_FindObjectWithNameField(instanceName, group);
            DebugAssert(instance != null, "Could not find - " + instanceName + " - inside the group - " + branchName + " - !");

            OnlyInstance.SetFieldInNode<T>(instance, fieldName, value);
        }

        /// <summary>
        /// Adds the json object to the node in the tree (of branches).
        /// </summary>
        private int AddObjectToNode(JSONObject objectToAdd, string nodeName)
        {
            JSONObject node = null;
            if (Branches.ContainsKey(nodeName) && Branches[nodeName] != null)
            {
                node = Branches[nodeName];
            }
            else
            {
                node = OnlyInstance.BFS_FindObjectWithName(nodeName, OnlyInstance.Root);
            }
            DebugAssert(node != null, "Could not find the node; " + nodeName + ". Please make sure that the group exists before adding items to it!");

            // Only the first NULL placeholder is removed; the loop breaks right after Remove, so
            // the enumerator is never advanced on the changed list.
            foreach(JSONObject def in node.list)
            {
                if(def.type == JSONObject.Type.NULL)
                {
                    node.list.Remove(def);
                    break;
                }
            }

            // finally, add it to the proper list...
            node.Add(objectToAdd);
            // The index is taken after the placeholder is removed, so it matches the new
            // instance's position.
            return node.list.Count - 1;
        }//  AddObjectToNode

        /// <summary>
        /// We're setting a field to a number value - bool, double (used in the classes to store float values), 
        /// string (quotes are added to make sure the construction is sound).
        /// </summary>
        private void SetFieldInNode<T>(JSONObject instanceNode, string fieldName, T valueToSet)
        {
            DebugAssert(instanceNode != null, "NULL nodes cannot have fields! SetField<T>");
            // Every numeric type is stored as a double; ConvertFromDouble restores it on read.
            if(typeof(bool).IsAssignableFrom(typeof(T)))
            {
                instanceNode.SetField(fieldName, new JSONObject((bool)System.Convert.ChangeType(valueToSet, typeof(bool))));
            }
            else if ((typeof(double) == typeof(T))          ||  (typeof(float) == typeof(T)) 
                ||   (typeof(short) == typeof(T))           ||  (typeof(int) == typeof(T))
                ||   (typeof(long) == typeof(T))            ||  (typeof(float) == typeof(T)))
            {
                instanceNode.SetField(fieldName, new JSONObject((double)System.Convert.ChangeType(valueToSet, typeof(double))));    
            }
            else if (typeof(T) == typeof(string))
            {
                string stringToAdd = (string)System.Convert.ChangeType(valueToSet, typeof(string));
                // The quotes are added because the string constructor parses its argument as JSON
                // text; a value that already starts with a quote is passed through as it is.
                if (stringToAdd.StartsWith("\"") == false)
                {
                    stringToAdd = "\"" + stringToAdd.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                }

                instanceNode.SetField(fieldName, new JSONObject(stringToAdd));
            }
            else//  We don't know what the hell this is being set to.
            {
                DebugAssert(false, "SetField<T> called with unknown or unusable type! Accepted types: bool, double, string.! Had type: " + typeof(T).ToString());
            }
        }//  SetFieldInNode

        /// <summary>
        /// Attempts to get the field value with a compatible value type from ref valueOut. Returns false if it failed to
        /// update valueOut, true if it successfully updated valueOut.
        /// </summary>
        private bool TryGetFieldValue<T>(JSONObject field, ref T valueOut)
        {
            bool success = false;
            // valueOut is reset even on failure, so callers cannot rely on the value they passed
            // in.
            valueOut = default(T);
            if(field != null)
            {
                switch(field.type)
                {
                    case JSONObject.Type.BOOL:
                        // A direct unboxing cast: T must be bool exactly, or this throws
                        // InvalidCastException.
                        valueOut = (T)(object)field.b;
                        success = true;
                        break;
                    case JSONObject.Type.NUMBER:
                        valueOut = ConvertFromDouble<T>(field.n);
                        success = true;
                        break;
                    case JSONObject.Type.STRING:
                        // T must be string or object; any other T throws.
                        valueOut = (T)(object)field.str;
                        success = true;
                        break;
                    default:
                        break;
                }//  J:Type Switch
            }//  if field; 

            return success;
        }
    }//  LgRuntimeVars.Branches
}//  EvbeNia.DataManagement
