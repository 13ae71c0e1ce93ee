namespace EvbeNia.DataManagement
{
    using EvbeNia.LGJSON;
    using UnityEngine;

    public partial class LgRuntimeVars
    {
        internal void TestAddObjectToBranch(string p, JSONObject jSONObject)
        {
            JSONObject branch = BFS_FindObjectWithName(p, Root);
            DebugAssert(branch != null, "Could not find branch p: " + p);
            // Appends straight to the list without the NULL placeholder removal that
            // AddObjectToNode does.
            branch.list.Add(jSONObject);
        }

        internal void TestSetFieldInObjectOfBranch<T1>(string p_2, string p, string p_3, T1 p_4)
        {
           // The arguments are reordered: p_2 is the branch, p_3 the field and p the instance
           // name.
           Branch_SetFieldValueByName<T1>(p_2, p_3, p, p_4);
        }

        internal T1 TestGetFieldValueInObjectOfBranch<T1>(JSONObject Player, string p, string p_3)
        {
            T1 valueToGet;
            valueToGet = default(T1);

            JSONObject objectToFind = BFS_FindObjectWithName(p, Player);
            DebugAssert(objectToFind != null, "Could not find " + p + " (p) inside of the object we were looking at");

            DebugAssert(TryGetFieldValueByNameInObject<T1>(p_3, objectToFind, ref valueToGet),
                "Could not get the value " + p_3 + " out of " + p);

            return valueToGet;
        }
    }//  LgRuntimeVars.Value
}
