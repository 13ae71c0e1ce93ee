/*
 * Holds a static lookup from string keys to SwEnemyType, filled by the static constructor before
 * the class is first used.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwStaticData : MonoBehaviour
{
    public static Dictionary<string, SwEnemyType> EnemyTypeDict;

    static SwStaticData()
    {
        // Twelve keys, one for each SwEnemyType member. The default comparer is case-sensitive, so
        // the key must match exactly, as in "OttoSwordMan", and Add would throw on a duplicate
        // key.
        EnemyTypeDict = new Dictionary<string, SwEnemyType>();
        EnemyTypeDict.Add("OttoHammer", SwEnemyType.Hammer);
        EnemyTypeDict.Add("OttoCannon", SwEnemyType.Cannon);
        EnemyTypeDict.Add("OttoFlyer", SwEnemyType.Flyer);
        EnemyTypeDict.Add("OttoWizard", SwEnemyType.Wizard);
        EnemyTypeDict.Add("OttoFlamer", SwEnemyType.Flamer);
        EnemyTypeDict.Add("OttoBigstickMelee", SwEnemyType.BigstickMelee);
        EnemyTypeDict.Add("OttoBigstickRanged", SwEnemyType.BigstickRanged);
        EnemyTypeDict.Add("OttoWeaponless", SwEnemyType.Weaponless);
        EnemyTypeDict.Add("OttoSwordMan", SwEnemyType.Swordman);
        EnemyTypeDict.Add("OttoSpearMan", SwEnemyType.Spearman);
        EnemyTypeDict.Add("OttoAxeMan", SwEnemyType.Axeman);
        EnemyTypeDict.Add("OttoJunkTitan", SwEnemyType.JunkTitan);
    }
}
