/*
 * Test helpers that reach the runtime tree through the case-insensitive breadth-first name search:
 * one appends an object to a branch, one sets a field on a named instance through the static
 * branch setter, and one reads a typed field from an object found inside a given container.
 */
namespace EvbeNia.DataManagement
{
    using EvbeNia.LGJSON;
    using UnityEngine;

    public partial class LgRuntimeVars
    {
        internal void TestAddObjectToBranch(string branchName, JSONObject objectToAdd)
        {
            JSONObject branch = BFS_FindObjectWithName(branchName, Root);
            DebugAssert(branch != null, "Could not find branch p: " + branchName);
            // Appends straight to the found node's list, so unlike AddObjectToNode it leaves any
            // NULL placeholder entry in place.
            branch.list.Add(objectToAdd);
        }

        internal void TestSetFieldInObjectOfBranch<T1>(string branchName, string instanceName, string fieldName, T1 value)
        {
           // The arguments are reordered into the setter's order: branch, field, instance.
           Branch_SetFieldValueByName<T1>(branchName, fieldName, instanceName, value);
        }

        internal T1 TestGetFieldValueInObjectOfBranch<T1>(JSONObject container, string instanceName, string fieldName)
        {
            T1 valueToGet;
            valueToGet = default(T1);

            JSONObject objectToFind = BFS_FindObjectWithName(instanceName, container);
            DebugAssert(objectToFind != null, "Could not find " + instanceName + " (p) inside of the object we were looking at");

            // The read runs as the assert's argument; its ref parameter fills valueToGet, which
            // otherwise stays default.
            DebugAssert(TryGetFieldValueByNameInObject<T1>(fieldName, objectToFind, ref valueToGet),
                "Could not get the value " + fieldName + " out of " + instanceName);

            return valueToGet;
        }
    }//  LgRuntimeVars.Value
}
