/*
 * Owns the zombie archers on the wall and serves as a static hub for them, through one instance
 * reached by static methods for attack, draw speed, sprite level, flaming arrows and targeting.
 * Start spawns up to five archers when the level has zombies, then sets a null state, so the
 * manager runs no per-frame logic of its own. Zombie losses go through ReduceArcherHPWithValue and
 * a shared health pool. Stop stops every archer it spawned.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;
using System.Collections.Generic;

public class SwZombieManagerFsm : LgFsm
{
    private const int MAX_NUM_ZOMBIE_ARCHERS_VISIBLE = 5;
    public const float FLAMING_ARROW_DMG_MULTIPLIER = 1.5f;
    private const float BOMB_ARROW_DMG_VALUE = 100f;
    //upgrade values are passed in, A) to allow change to values that aren't upgrade related (PRIZE_DRAWSPEED), and B) to allow backwards compatibility in case of change
    private const float PRIZE_DRAWSPEED = 0.8f;


    //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
    private static SwZombieManagerFsm onlyInstance;

    //instance variables
    private kRect KILL_ZONE = new kRect(-80, 160, 200f, 320f); //covers entire playable board
    private List<SwZombieArcherFsm> ZombieList;
    private int preservedZombieCount;
    private int zombieLevel;
    private int zombieAttack;

    private float zombieDrawspeed;
    private bool flamingArrows;
    private float currentZombieHealth;

    //end

    public SwZombieManagerFsm(float upgDrawspeed, int upgZombie)
        : base("SwZombieManagerFsm")
    {
        if (onlyInstance != null)
        {
            LgBaseClass.DebugAssert(false, "Can't have another SwZombieManagerFsm!");
        }
        else
        {
            onlyInstance = this;
        }

        ZombieList = new List<SwZombieArcherFsm>();
        zombieDrawspeed = upgDrawspeed;
        zombieLevel = upgZombie;
    }

    public override void Destroy()
    {
        onlyInstance = null;
        base.Destroy();
    }

    public override void Start()
    {
        // With no zombies, no archers are created, and health, attack and the flaming flag keep
        // their defaults.
        if (SwGameUtils.LevelEventsInfo.currentZombies > 0)
        {
            // One shared health pool; when it reaches 0 a zombie is counted as killed and the
            // pool is filled again.
            currentZombieHealth = 110f;
            zombieAttack = GetAtkFromNumZombies();
            flamingArrows = SwGameInstance.settings.BoneyardFlamingArrowsUnlocked;
        
            PositionArchersOnWall();

            preservedZombieCount = SwGameUtils.LevelEventsInfo.currentZombies;

            //preserve current number of zombies, so it doesn't change in a wave.
        }

        SwapState(null);
        base.Start();
    }

    public override void Stop()
    {
        if (ZombieList != null)
        {
            foreach (SwZombieArcherFsm zomb in ZombieList)
            {
                zomb.Stop();
            }
        }
        
        base.Stop();
    }

    /// <summary>
    /// Attack is 45 plus 4.5 per starting zombie. Bomb arrows replace it with 100, and unlocked
    /// flaming arrows multiply the result by 1.5 before truncation. Four starting zombies give 63,
    /// or 94 with flaming arrows; bomb plus flaming gives 150.
    /// </summary>
    public static int GetAtkFromNumZombies()
    {
        float retVal = 45f;
        int numZombies = SwGameUtils.LevelEventsInfo.startingZombies;
        if (numZombies > 0)
        {
            for (int i = 0; i < numZombies; i++)
            {
                retVal += 4.5f;
            }
        }

        if (SwLevelSceneFsm.bombArrowsActive)
        {
            retVal = BOMB_ARROW_DMG_VALUE;
        }

        if (SwGameInstance.settings.BoneyardFlamingArrowsUnlocked)
        {
            retVal *= FLAMING_ARROW_DMG_MULTIPLIER;
        }

        return (int)retVal;
    }

    public static float GetDrawSpeed()
    {
        float retVal = 0f;
        // Archers compare this value with the seconds since their last shot, so 0.8 lets each one
        // shoot at most about once per 0.8 s.
        if (SwLevelSceneFsm.onlyInstance.doubleArcherDamageActive)
        {
            retVal = PRIZE_DRAWSPEED;
        }
        else
        {
            retVal = onlyInstance.zombieDrawspeed;
        }

        return retVal;
    }

    public static int GetZombieAttack()
    {
        return onlyInstance.zombieAttack;
    }

    public static int GetZombieLevel()
    {
        return onlyInstance.zombieLevel;
    }

    public static bool GetFlamingArrow()
    {
        return onlyInstance.flamingArrows;
    }

    public static void RemoveDeadZombie()
    {
        SwGameUtils.LevelEventsInfo.zombiesKilled++;
        onlyInstance.SafeDecrementZombies();
    }

    public static void ReduceArcherHPWithValue( float damage )
    {
        if( SwGameUtils.LevelEventsInfo.currentZombies > 0)
        {
            // A hit of 120 against a full 110 removes one zombie and refills to 110 with the
            // surplus lost, so one call never removes more than one. ZombieList is not changed.
            onlyInstance.currentZombieHealth -= damage;

            if(onlyInstance.currentZombieHealth <= 0f)
            {
                RemoveDeadZombie();
                onlyInstance.currentZombieHealth = 110f;
            }
        }
    }

    
    
    /*
     * helper methods
     */

    private void SafeDecrementZombies()
    {
        // Keeps currentZombies from going below zero.
        if( SwGameUtils.LevelEventsInfo.currentZombies - 1 < 0)
        {
            SwGameUtils.LevelEventsInfo.currentZombies = 0;
        }
        else
        {
            SwGameUtils.LevelEventsInfo.currentZombies--;
        }
    }
    private void PositionArchersOnWall()
    {
        GameObject zombieParent = LgBaseClass.FindGameObject("ZombieArcherParent");
        Vector3 loc = Vector3.zero;
        for (int i = 0; i < SwGameUtils.LevelEventsInfo.currentZombies && i < MAX_NUM_ZOMBIE_ARCHERS_VISIBLE; i++)
        {
            // Screen.width is an int, so these are integer divisions. On a 960 by 640 screen, x =
            // -106 - 40i and y = 108.16 - 83.2i, a line stepping down and left, with z running
            // from 10 for the first archer to 6 for the fifth.
            loc.x = -(Screen.width / 9) - (Screen.width / 24) * i;
            loc.y = 1.3f * (Screen.height * 0.13f) - (Screen.height * 0.13f) * i;
            loc.z = 5 + (MAX_NUM_ZOMBIE_ARCHERS_VISIBLE - i); //so first instance is on top (same as boneyardfsm order in list)
            
            //add child
            ZombieList.Add(new SwZombieArcherFsm());
            // Indexing by i assumes ZombieList was empty when the loop began.
            ZombieList[i].Start(zombieParent, loc);
        }
    }
    
    public static void TriggerPukeEvent()
    {
        foreach( SwZombieArcherFsm zomb in onlyInstance.ZombieList )
        {
            // Every archer switches to puking, whatever it was doing; the sound plays once for the
            // group.
            zomb.TriggerPukeState();
        }
        LgAudioManager.PlaySfx( "ZombiePuke", 0f );
    }

    public static void TriggerVolleyNow()
    {
        foreach (SwZombieArcherFsm zomb in onlyInstance.ZombieList)
        {
            zomb.TriggerFiringState();
        }
    }

    /// <summary>
    /// Returns null when no usable enemy is in the board-wide kill zone. Dead, dying, in-flight and
    /// picked-up enemies are dropped first. Among the rest, enemies no archer is aiming at are
    /// preferred, and among those, Flyer types. If every valid enemy is already claimed, one is
    /// picked from all of them, so archers can share a target.
    /// </summary>
    public static SwEnemyFsm GetAvailableTarget()
    {
        SwEnemyFsm retVal = null;

        List<SwEnemyFsm> potentialTargetList = new List<SwEnemyFsm>();
        potentialTargetList = SwEnemySpawnerFsm.onlyInstance.GetEnemiesInArea(onlyInstance.KILL_ZONE);

        if (potentialTargetList.Count > 0)
        {
            //remove those who are dead, flying etc
            for (int i = potentialTargetList.Count - 1; i >= 0; i--)
            {
                if ((potentialTargetList[i].isDead) || (potentialTargetList[i].isInFlight) ||
                    (potentialTargetList[i].isPickedUp) || (potentialTargetList[i].isDying))
                {
                    potentialTargetList.RemoveAt(i);
                }
            }

            if (potentialTargetList.Count > 0)
            {
                List<SwEnemyFsm> noCurrentArchersTargetList = new List<SwEnemyFsm>(potentialTargetList);

                //remove those that archers are already aiming at
                foreach (SwZombieArcherFsm archer in onlyInstance.ZombieList)
                {
                    if ((archer.myCurTargetFsm != null) && (noCurrentArchersTargetList.Contains(archer.myCurTargetFsm)))
                    {
                        noCurrentArchersTargetList.Remove(archer.myCurTargetFsm);
                    }
                }

                if (noCurrentArchersTargetList.Count > 0)//still some valid targets left?
                {
                    List<SwEnemyFsm> flyerOnlyInList = new List<SwEnemyFsm>(noCurrentArchersTargetList);
                    foreach (SwEnemyFsm target in noCurrentArchersTargetList) //find flyers within list
                    {
                        if (target.type != SwEnemyType.Flyer)
                        {
                            flyerOnlyInList.Remove(target);
                        }
                    }
                    if (flyerOnlyInList.Count > 0)//firing at a flyer?
                    {
                        // Indices come from RandomInt between 0 and Count - 1.
                        retVal = flyerOnlyInList[LgBaseClass.RandomInt(0, flyerOnlyInList.Count - 1)];
                    }
                    else//=> no we're not, so randon between available targets
                    {
                        retVal = noCurrentArchersTargetList[LgBaseClass.RandomInt(0, noCurrentArchersTargetList.Count - 1)];
                    }
                }
                else //=> no, so choose random from all valid targets
                {
                    retVal = potentialTargetList[LgBaseClass.RandomInt(0, potentialTargetList.Count - 1)];
                }
            }
        }

        return retVal;
    }
}
