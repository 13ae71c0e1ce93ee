/*
 * Holds every piece of user-facing game text in one static table, keyed by string, and hands it
 * out through GetString. The static constructor fills the table once, before any static member is
 * first used. GetString looks up a key, fills numbered "[n]" placeholders from its arguments in
 * InsertStrings, and then resolves "(s)" and "(es)" plural markers in FixPluralization.
 * ReplaceParenPluralization decides each marker from the number written just before the marked
 * word. The order matters: placeholders are filled before plural markers are resolved, so a number
 * passed in as an argument can control the plural form of the word after it.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Everything that does work here is static, so callers read text through SwGameStrings.GetString
/// without creating an instance. The only instance member is an empty constructor, and it has no
/// part in the string table.
/// </summary>
public class SwGameStrings : EvbeNia.LgBaseClass 
{
    /// <summary>
    /// Maps a key to its raw template text. It is filled only by the static constructor and is only
    /// read afterwards. Lookups use the dictionary's default string comparer, which matches keys
    /// exactly and is case-sensitive, so "PopupL1title" would not find "PopupL1Title".
    /// </summary>
    static Dictionary<string, string> stringDictionary;

    /// <summary>
    /// Creating an instance neither fills nor reads the table. The static constructor has already
    /// filled it by the time any static member runs.
    /// </summary>
    public SwGameStrings() 
    {

    }

    /// <summary>
    /// The runtime runs this once, before the first use of any static member. Dictionary.Add throws
    /// if a key is added twice. Because that would happen inside a static constructor, the class
    /// would fail to initialize and every later call to GetString would throw as well, so each new
    /// key must be unique. The order of the Add calls has no effect on lookups.
    /// </summary>
    static SwGameStrings()
    {
        // The dictionary is created before any Add call. An Add on a null field would throw during
        // type initialization.
        stringDictionary = new Dictionary<string, string>();

        // These two keys use a colon separator, unlike the rest. Lookup is by exact text, so
        // callers must include the colon as written.
        stringDictionary.Add("DeviceUnsupported:Title", "Error");
        stringDictionary.Add("DeviceUnsupported:Body", "Sorry, but this app does not support your device.");

        // The same wording is stored again under the PopupCurrencyInsuff and PopupDiamondsInsuff
        // keys. They are separate entries, so changing the text in one place leaves the other
        // unchanged.
        stringDictionary.Add("HelpPopupLowGoldTitle", "Not Enough Gold");
        stringDictionary.Add("HelpPopupLowGoldBody", "You do not have enough gold to buy this. Earn some more or visit the store.");

        stringDictionary.Add("HelpPopupLowDiamondsTitle", "Not Enough Diamonds");
        stringDictionary.Add("HelpPopupLowDiamondsBody", "You do not have enough diamonds to buy this. You can go to the store tab to get some, though.");

        // The numbers in these basic help paragraph keys are part of the key text. Nothing here
        // iterates over them, so a fourth paragraph would have to be requested by its own exact
        // key.
        stringDictionary.Add("HelpBasicTabPara1", "The object of the game is to defend your fortress from the attacking forces. If your wall's health reaches 0, you lose.");
        stringDictionary.Add("HelpBasicTabPara2", "You can kill enemies by flinging them into the air or smashing them into the ground. Some enemies are stronger and take more than one hit to kill, and the siege engines and flying enemies are simply too tricky to pick up, so you'll need help killing them from your friendly units.");
        stringDictionary.Add("HelpBasicTabPara3", "At the end of each round, you will get gold for each enemy you kill and capture, which you can use to purchase friendly units and upgrades.");
        
        // The credit lists are single values with embedded "\n" line breaks and no placeholders,
        // so InsertStrings leaves them as they are. Their title entries are stored under separate
        // keys.
        stringDictionary.Add("HelpCreditsTabList1", "Alex Marlow\nDana Whitby\nRobin Castellan\nSam Okafor\nLee Varga\nKim Aldous\nJordan Pell\nCasey Tarn");
        stringDictionary.Add("HelpCreditsTabTitle1", "Sample Studio");
        stringDictionary.Add("HelpCreditsTabList2","Morgan Fell\nTaylor Brisk\nRiley Stone\nDrew Lanning\nQuinn Avery\nReese Holt");
        stringDictionary.Add("HelpCreditsTabTitle2","Example Publishing");
                           
        // Each spell book group follows the same key pattern: HelpSpells, then the book code, then
        // Title and Desc, then Spell1 to Spell3 each with Title and Desc. The pattern repeats for
        // four book codes. Keeping new entries in this shape keeps their key spelling predictable.
        stringDictionary.Add("HelpSpellsBoDTitle", "The Book of the Dead");
        stringDictionary.Add("HelpSpellsBoDDesc", "A book full of spells to use the power of death to kill your enemies.");
        stringDictionary.Add("HelpSpellsBoDSpell1Title", "Bone Wall");
        stringDictionary.Add("HelpSpellsBoDSpell1Desc", "A wall of bone spikes pushes through the ground, damaging enemies near your wall.");
        stringDictionary.Add("HelpSpellsBoDSpell2Title", "Necro bolt");
        stringDictionary.Add("HelpSpellsBoDSpell2Desc", "Fling a bolt of necromantic energy at your enemies.");
        stringDictionary.Add("HelpSpellsBoDSpell3Title", "Plague");
        stringDictionary.Add("HelpSpellsBoDSpell3Desc", "A deadly cloud of gas billows from your fortress, slowly killing all enemies on the field.");

        stringDictionary.Add("HelpSpellsBoITitle", "The Book of Ice");
        stringDictionary.Add("HelpSpellsBoIDesc", "A book full of spells to chill your enemies.");
        stringDictionary.Add("HelpSpellsBoISpell1Title", "Ice Shield");
        stringDictionary.Add("HelpSpellsBoISpell1Desc", "A protective wall of ice protects your fortress from attacking enemies for a bit.");
        stringDictionary.Add("HelpSpellsBoISpell2Title", "Ice Bolt");
        stringDictionary.Add("HelpSpellsBoISpell2Desc", "Fling a bolt of ice at your enemies.");
        stringDictionary.Add("HelpSpellsBoISpell3Title", "Hail Storm");
        stringDictionary.Add("HelpSpellsBoISpell3Desc", "A barrage of ice rains upon your enemies.");

        stringDictionary.Add("HelpSpellsBoTTitle", "The Book of Thunder");
        stringDictionary.Add("HelpSpellsBoTDesc", "A book full of spells that harness the power of storms.");
        stringDictionary.Add("HelpSpellsBoTSpell1Title", "Updraft");
        stringDictionary.Add("HelpSpellsBoTSpell1Desc", "A blast of wind tosses enemies near your wall into the air.");
        stringDictionary.Add("HelpSpellsBoTSpell2Title", "Ball Lightning");
        // This description text is identical to the Spell2Desc entry of the next book group. The
        // two are independent keys, so editing one does not change the other.
        stringDictionary.Add("HelpSpellsBoTSpell2Desc", "Fling a bolt of electrical energy.");
        stringDictionary.Add("HelpSpellsBoTSpell3Title", "Chain Lightning");
        stringDictionary.Add("HelpSpellsBoTSpell3Desc", "Lightning rips through the battlefield, arcing between enemies.");

        stringDictionary.Add("HelpSpellsBoWTitle", "The Book of Wind");
        stringDictionary.Add("HelpSpellsBoWDesc", "A book full of spells that harness the power of wind.");
        stringDictionary.Add("HelpSpellsBoWSpell1Title", "Wall of Wind");
        stringDictionary.Add("HelpSpellsBoWSpell1Desc", "A blast of wind pushes enemies back.");
        stringDictionary.Add("HelpSpellsBoWSpell2Title", "Lightning Bolt");
        stringDictionary.Add("HelpSpellsBoWSpell2Desc", "Fling a bolt of electrical energy.");
        stringDictionary.Add("HelpSpellsBoWSpell3Title", "Lightning Storm");
        stringDictionary.Add("HelpSpellsBoWSpell3Desc", "A devastating storm of lightning rips through the battlefield.");


        // Each building help group has DescTitle, DescBody and UpgTitle, then a Subtitle/Body pair
        // for each upgrade. The number of pairs differs by building: one for the wall, four for
        // the boneyard, three for the lab, four for the necro-tower, three for the pit and three
        // for the cliff.
        stringDictionary.Add("HelpBldgWallDescTitle", "The Wall - Description");
        stringDictionary.Add("HelpBldgWallDescBody", "Maelnik may be a powerful wizard, but not even he can stand up to a horde of warriors all at once. The wall is what keeps those enemies at a distance so that Maelnik has the time he needs to destroy the attackers.");
        stringDictionary.Add("HelpBldgWallUpgTitle", "The Wall - Upgrades");
        stringDictionary.Add("HelpBldgWallUpgHealthSubtitle", "Health");
        stringDictionary.Add("HelpBldgWallUpgHealthBody", "Upgrading the wall's health allows it to take more hits before falling.");

        stringDictionary.Add("HelpBldgBoneyardDescTitle", "The Boneyard - Description");
        stringDictionary.Add("HelpBldgBoneyardDescBody", "The Boneyard allows you to recruit archers from the zombies that wander the outside of your fortress.");
        stringDictionary.Add("HelpBldgBoneyardUpgTitle", "The Boneyard - Upgrades");
        stringDictionary.Add("HelpBldgBoneyardUpgBunkbedsSubtitle", "Bunk Beds");
        stringDictionary.Add("HelpBldgBoneyardUpgBunkbedsBody", "Upgrading the number of bunk beds you have will allow you to hold more zombie archers at once.");
        stringDictionary.Add("HelpBldgBoneyardUpgDrawspdSubtitle", "Draw Speed");
        stringDictionary.Add("HelpBldgBoneyardUpgDrawspdBody", "Upgrading your archers' draw speed allows them to fire more frequently.");
        stringDictionary.Add("HelpBldgBoneyardUpgPukeSubtitle", "Puke");
        stringDictionary.Add("HelpBldgBoneyardUpgPukeBody", "Your zombies' guts are filled with rotting, acidic bile. Unlocking this ability allows your zombies to spew this concoction at enemies near your wall.");
        stringDictionary.Add("HelpBldgBoneyardUpgArrowsSubtitle", "Flaming Arrows");
        stringDictionary.Add("HelpBldgBoneyardUpgArrowsBody", "Unlocking this ability will cause all of your archers' arrows to be set alight, dealing more damage to enemies.");

        stringDictionary.Add("HelpBldgLabDescTitle", "The Lab - Description");
        stringDictionary.Add("HelpBldgLabDescBody", "The Lab grants you access to a number of helpful ugrades.");
        stringDictionary.Add("HelpBldgLabUpgTitle", "The Lab - Upgrades");
        stringDictionary.Add("HelpBldgLabUpgGlueSubtitle", "Ghouglue");
        stringDictionary.Add("HelpBldgLabUpgGlueBody", "Your lab alows you to convert soul energy into a glue-like substance that repairs your walls AND heals your necromancer. Upgrading this ability increases how much is repaired with the same amount of energy.");
        stringDictionary.Add("HelpBldgLabUpgBombSubtitle", "Soul Bomb");
        stringDictionary.Add("HelpBldgLabUpgBombBody", "You can release an orb of soul energy that explodes at a time of your choosing, dealing heavy damage to all enemies in the blast radius. Upgrading this ability increases the size of the blast.");
        stringDictionary.Add("HelpBldgLabUpgStormSubtitle", "Soul Storm");
        stringDictionary.Add("HelpBldgLabUpgStormBody", "Unlocking this ability will grant you the ability to unleash a large burst of soul energy all at once. This ability is expensive but destroys all but the strongest enemies on the field.");

        stringDictionary.Add("HelpBldgNecroDescTitle", "The Necro-tower - Description");
        stringDictionary.Add("HelpBldgNecroDescBody", "The Necromancer Tower holds your Necromancer, a powerful spellcaster who has access to a number of useful spells with which to strike down your enemies.");
        stringDictionary.Add("HelpBldgNecroUpgTitle", "The Necro-tower - Upgrades");
        stringDictionary.Add("HelpBldgNecroUpgHealthSubtitle", "Health");
        stringDictionary.Add("HelpBldgNecroUpgHealthBody", "Your Necromancer's place in his tower keeps him safe from most enemies, but not all. Upgrading his health allows him to last longer against those who can reach him.");
        stringDictionary.Add("HelpBldgNecroUpgIntSubtitle", "Intelligence");
        stringDictionary.Add("HelpBldgNecroUpgIntBody", "Your necromancer requires mana to fuel his spells. Upgrading his intelligence increases the size of the pool of mana from which he can draw.");
        stringDictionary.Add("HelpBldgNecroUpgWisSubtitle", "Wisdom");
        stringDictionary.Add("HelpBldgNecroUpgWisBody", "Your necromancer uses his wisdom to draw mana from his surroundings to fill his mana pool.");
        stringDictionary.Add("HelpBldgNecroUpgBookSubtitle", "Spell Books");
        stringDictionary.Add("HelpBldgNecroUpgBookBody", "Your necromancer holds his knowledge of spells in his spellbook. Unlocking and using other spellbooks gives your necromancer access to other spells.");

        stringDictionary.Add("HelpBldgPitDescTitle", "The Soulpit - Description");
        stringDictionary.Add("HelpBldgPitDescBody", "The Soulpit is where you extract the souls from your enemies to power your abilities. simply drop enemies in and the Soulpit will automatically strip the flesh and bone, leaving behind nothing but pure soul energy.");
        stringDictionary.Add("HelpBldgPitUpgTitle", "The Soulpit - Upgrades");
        stringDictionary.Add("HelpBldgPitUpgDepthSubtitle", "Depth");
        stringDictionary.Add("HelpBldgPitUpgDepthBody", "Your soulpit can only hold so many souls. Upgrading its depth increases this amount.");
        stringDictionary.Add("HelpBldgPitUpgWidthSubtitle", "Width");
        stringDictionary.Add("HelpBldgPitUpgWidthBody", "By upgrading the width of your Soulpit, you can extract more souls at the same time.");
        // "Ph" in the subtitle is plain text; it is not a "(s)" or "(es)" marker, so
        // FixPluralization leaves it alone.
        stringDictionary.Add("HelpBldgPitUpgPHSubtitle", "Ph");
        stringDictionary.Add("HelpBldgPitUpgPHBody", "Upgrading the Ph of your soulpit increases its acidity, dissolving the bodies of enemies more quickly and giving you access to their soul energy that much swifter.");

        stringDictionary.Add("HelpBldgGiantDescTitle", "The Giant's Cliff - Description");
        stringDictionary.Add("HelpBldgGiantDescBody", "The cliff houses your giant. He likes throwing boulders at the puny people and watching them go squish.");
        stringDictionary.Add("HelpBldgGiantUpgTitle", "The Giant's Cliff - Upgrades");
        stringDictionary.Add("HelpBldgGiantUpgArmStrSubtitle", "Arm Strength");
        stringDictionary.Add("HelpBldgGiantUpgArmStrBody", "Upgrading the giant's arm strength increases the force with which the giant throws the boulders, causing the rocky shrapnel from the boulders' impact on the ground to fly farther.");
        stringDictionary.Add("HelpBldgGiantUpgBackStrSubtitle", "Back Strength");
        stringDictionary.Add("HelpBldgGiantUpgBackStrBody", "Those boulders the giant throws are rather heavy even for a giant to pick up. Upgrading the giant's back strength allows him to pick up the boulders faster, increasing the frequency with which he throws them.");
        stringDictionary.Add("HelpBldgGiantUpgShalehailSubtitle", "Shale Hail");
        stringDictionary.Add("HelpBldgGiantUpgShalehailBody", "Unlocking the Shale Hail ability will occasionally give the giant a burst of energy, causing him to throw three boulders instead of one.");

        // This title and body are duplicated under the PopupAlertNecro keys at the end of the
        // table. They are separate entries.
        stringDictionary.Add("HelpPopupNecroDiedTitle", "Necromancer Down");
        stringDictionary.Add("HelpPopupNecroDiedBody", "Your necromancer died during the battle. Be sure to revive him in the army tab so he can be used in the next fight.");

        // The unlock popups come as Title/Body pairs. The cliff has two variants, an unlocked one
        // and an "available" one, under different keys, so the caller picks the variant by
        // choosing the key.
        stringDictionary.Add("HelpPopupUnlockBoneyardTitle", "Boneyard Barracks Unlocked!");
        stringDictionary.Add("HelpPopupUnlockBoneyardBody", "Go buy some in the Army tab, see what they can do!");
        stringDictionary.Add("HelpPopupUnlockGiantCliffTitle", "Giant's Cliff Unlocked!");
        stringDictionary.Add("HelpPopupUnlockGiantCliffBody", "Since you paid diamonds for his services before, Jared the Giant joins you for free this time. You'll need to upgrade him yourself this time, though.");
        stringDictionary.Add("HelpPopupUnlockGiantCliffLockedTitle", "Giant's Cliff Available!");
        stringDictionary.Add("HelpPopupUnlockGiantCliffLockedBody", "Jared the Giant likes throwing boulders at the puny people and watching them go squish. He'll join your side for a handful of diamonds.");
        stringDictionary.Add("HelpPopupUnlockLabTitle", "Lab Unlocked!");
        stringDictionary.Add("HelpPopupUnlockLabBody", "Check the Lab out in the Research tab to see what they have in stock!");
        stringDictionary.Add("HelpPopupUnlockNecroTitle", "Necro-tower Unlocked!");
        stringDictionary.Add("HelpPopupUnlockNecroBody", "Your very own spellcaster! Check out the Research tab.");
        stringDictionary.Add("HelpPopupUnlockSoulpitTitle", "Soul Pit Unlocked!");
        stringDictionary.Add("HelpPopupUnlockSoulpitBody", "Collect souls in the pit, use souls for special attacks!");
        stringDictionary.Add("HelpPopupUnlockWoDTitle", "Wheel of Despair");
        stringDictionary.Add("HelpPopupUnlockWoDBody", "You're invited to play Wheel of Despair! Pull down on the lever to spin the wheel.");

        // These share-related popups are plain Title/Body pairs with no placeholders.
        stringDictionary.Add("HelpPopupNoSavesTitle", "No Saved Games");
        stringDictionary.Add("HelpPopupNoSavesBody", "You don't have any saved games right now to tweet about. Try again later after you've played for a while.");
        stringDictionary.Add("HelpPopupNoTwitterTitle", "Twitter Unavailable");
        stringDictionary.Add("HelpPopupNoTwitterBody", "Twitter can't be used right now. Make sure you're logged in and in a location where you can access Twitter.");
        stringDictionary.Add("HelpPopupTwitterFailTitle", "Failure");
        stringDictionary.Add("HelpPopupTwitterFailBody", "Tweet failed to post.");
        stringDictionary.Add("HelpPopupTwitterSuccessTitle", "Success");
        stringDictionary.Add("HelpPopupTwitterSuccessBody", "Tweet succeeded in posting.");

        // The "Enter" popups pair a Title and a Body for each tab or building screen. The key is
        // built from HelpPopupEnter, the screen name and the suffix.
        stringDictionary.Add("HelpPopupEnterArmyTitle", "Army Tab");
        stringDictionary.Add("HelpPopupEnterArmyBody", "This is the army tab, you manage your units here.");
        stringDictionary.Add("HelpPopupEnterBoneyardTitle", "Boneyard");
        stringDictionary.Add("HelpPopupEnterBoneyardBody", "In the Boneyard you can buy upgrades for your zombie archers.");
        stringDictionary.Add("HelpPopupEnterCampaignTitle", "Campaign Tab");
        stringDictionary.Add("HelpPopupEnterCampaignBody", "This is the campaign tab. This is where you view your progress and plan your next attack.");
        stringDictionary.Add("HelpPopupEnterGiantTitle", "Giant's Cliff");
        stringDictionary.Add("HelpPopupEnterGiantBody", "Jared the Giant likes to throw boulders. Upgrading him makes him better at it.");
        stringDictionary.Add("HelpPopupEnterLabTitle", "Lab");
        stringDictionary.Add("HelpPopupEnterLabBody", "Your lab allows you to unlock 3 powerful abilities.");
        stringDictionary.Add("HelpPopupEnterNecroTitle", "Necro-Tower");
        stringDictionary.Add("HelpPopupEnterNecroBody", "Upgrading your Necromancer makes him a better spellcaster.");
        stringDictionary.Add("HelpPopupEnterResearchTitle", "Research Tab");
        stringDictionary.Add("HelpPopupEnterResearchBody", "This is the research tab. You research upgrades here to make your units better.");
        stringDictionary.Add("HelpPopupEnterSoulpitTitle", "Soulpit");
        stringDictionary.Add("HelpPopupEnterSoulpitBody", "Upgrading your soulpit allows you to turn more enemies into soul energy faster.");
        stringDictionary.Add("HelpPopupEnterStoreTitle", "Store Tab");
        stringDictionary.Add("HelpPopupEnterStoreBody", "This is the store tab. Here you can buy diamonds which are used to puchase numerous upgrades.");
        stringDictionary.Add("HelpPopupEnterWallTitle", "Wall");
        stringDictionary.Add("HelpPopupEnterWallBody", "Your wall protects you from enemies. Upgrading it makes it more durable.");

        // The PopupL entries are Title/Body pairs numbered 1 through 60 with no gaps. Several
        // different numbers share the same Title text, such as the scouting report titles, but
        // every key is still distinct.
        stringDictionary.Add("PopupL1Title", "PROTECT YOUR CASTLE!");
        stringDictionary.Add("PopupL1Body", "FLICK ENEMIES IN THE AIR WITH YOUR FINGER.");
        stringDictionary.Add("PopupL2Title", "Quick Tip");
        stringDictionary.Add("PopupL2Body", "Units can be CRUSHED by nearby falling units.");
        stringDictionary.Add("PopupL3Title", "Soul Pit Unlocked");
        stringDictionary.Add("PopupL3Body", "Drag 1 enemy at a time into the pit! Once you have 5 souls try summoning a Reaper!");
        stringDictionary.Add("PopupL4Title", "Spearmen");
        stringDictionary.Add("PopupL4Body", "Spearmen are fast. Don't let them slip past you!");
        stringDictionary.Add("PopupL5Title", "Lab Unlocked");
        stringDictionary.Add("PopupL5Body", "Unleash a soul bomb to wreak havoc on the enemy. Keep an eye on your soul count, though!");
        stringDictionary.Add("PopupL6Title", "Swordsmen");
        // The upper-case words in some bodies are literal text; GetString does not change the case
        // of anything it returns.
        stringDictionary.Add("PopupL6Body", "Swordsmen are strong and do double damage to your wall, be careful!");
        stringDictionary.Add("PopupL7Title", "Axemen");
        stringDictionary.Add("PopupL7Body", "Axemen are tougher than most stickmen, expect to have to throw them twice.");
        stringDictionary.Add("PopupL8Title", "Flamer Units");
        stringDictionary.Add("PopupL8Body", "Flamers deal a LOT of damage. They're also combustible. Take advantage of this!");
        stringDictionary.Add("PopupL9Title", "Zombies Spotted");
        stringDictionary.Add("PopupL9Body", "A pack of zombies were found in the courtyard... holding bows...");
        stringDictionary.Add("PopupL10Title", "Barracks Unlocked");
        stringDictionary.Add("PopupL10Body", "Be sure to re-stock on Zombies between levels if they die!");
        stringDictionary.Add("PopupL11Title", "Upgrades");
        stringDictionary.Add("PopupL11Body", "Always check the Research Tab to see what upgrades you can afford!");
        stringDictionary.Add("PopupL12Title", "Throw-Downs");
        stringDictionary.Add("PopupL12Body", "Flicking enemies down is a quick and easy way to have them land where you want them to!");
        stringDictionary.Add("PopupL13Title", "Hammer Unit");
        stringDictionary.Add("PopupL13Body", "Otto's wheeling out his siege engines. Don't let the Hammers reach your wall!");
        stringDictionary.Add("PopupL14Title", "Cannon Unit");
        stringDictionary.Add("PopupL14Body", "Otto's cannons fire from a distance, make sure you take them out quickly.");
        stringDictionary.Add("PopupL15Title", "Necro Tower Tip");
        stringDictionary.Add("PopupL15Body", "Did you know you can flick the necromancer's orb at enemies to cast Necro Bolt?");
        stringDictionary.Add("PopupL16Title", "Flamer Tip");
        stringDictionary.Add("PopupL16Body", "Flamers are a great way to deal heavy damage to Hammers and Cannons.");
        stringDictionary.Add("PopupL17Title", "Wheel of Despair Prizes");
        stringDictionary.Add("PopupL17Body", "Prizes expire after ONE ROUND. Use it or lose it!");
        stringDictionary.Add("PopupL18Title", "Flyer Unit");
        stringDictionary.Add("PopupL18Body", "Flyers love to pick off Necromancers. Keep archers around to protect him.");
        stringDictionary.Add("PopupL19Title", "Scouting Report");
        stringDictionary.Add("PopupL19Body", "BIGSTICK APPROACHING. ONE NIGHT'S MARCH AWAY. ADVISE RETREAT.");
        stringDictionary.Add("PopupL20Title", "Bigstick Incoming!");
        stringDictionary.Add("PopupL20Body", "Don't let this monster reach your wall!");
        stringDictionary.Add("PopupL21Title", "Upgrades");
        // "(again)" looks like a plural marker but is neither "(s)" nor "(es)", so
        // ReplaceParenPluralization's while-test never matches it and the text comes back
        // unchanged.
        stringDictionary.Add("PopupL21Body", "Keep your buildings upgraded, otherwise you may find yourself six feet under (again)");
        stringDictionary.Add("PopupL22Title", "Wizard");
        stringDictionary.Add("PopupL22Body", "You can't fling enemy Wizards.  You know what you have to do! Right?");
        stringDictionary.Add("PopupL23Title", "Flyer Tip");
        stringDictionary.Add("PopupL23Body", "Flyers will kill your Necro if you are not careful!");
        stringDictionary.Add("PopupL24Title", "Spells and Abilities");
        stringDictionary.Add("PopupL24Body", "Try combining spells and abilities to unleash devastating attacks.");
        stringDictionary.Add("PopupL25Title", "Pro Tip");
        stringDictionary.Add("PopupL25Body", "Archers can have flaming arrow heads, just saying.");
        stringDictionary.Add("PopupL26Title", "Bigsticks");
        stringDictionary.Add("PopupL26Body", "Warning! You are now in Bigstick country!");
        stringDictionary.Add("PopupL27Title", "Soul Pit");
        stringDictionary.Add("PopupL27Body", "Enemy Souls does a Necromancer good");
        stringDictionary.Add("PopupL28Title", "Zombie Vomit");
        stringDictionary.Add("PopupL28Body", "Yeah, it's as cool as it sounds.");
        stringDictionary.Add("PopupL29Title", "Keep It Up!");
        stringDictionary.Add("PopupL29Body", "If you are reading this then we just want to say grats!  You are doing great!");
        stringDictionary.Add("PopupL30Title", "Siege!!!");
        stringDictionary.Add("PopupL30Body", "Hammers and Cannons, Oh my!");
        stringDictionary.Add("PopupL31Title", "Big Stick Issues?");
        // This body is identical to the PopupL32Body text. The two keys are independent.
        stringDictionary.Add("PopupL31Body", "Your Reaper can slow down Bigsticks!");
        stringDictionary.Add("PopupL32Title", "Reaper Tip");
        stringDictionary.Add("PopupL32Body", "Your Reaper can slow down Bigsticks!");
        stringDictionary.Add("PopupL33Title", "Scouting Report");
        stringDictionary.Add("PopupL33Body", "BIGSTICK! SOON!  Unconfirmed reports of wizard.");
        stringDictionary.Add("PopupL34Title", "Siege!!!");
        stringDictionary.Add("PopupL34Body", "Otto loves his fliers!  Flyers hate your Necromancer!");
        stringDictionary.Add("PopupL35Title", "Necrosis Halitosis");
        stringDictionary.Add("PopupL35Body", "Minty fresh brains... What more could a zombie want?");
        stringDictionary.Add("PopupL36Title", "Eep!");
        stringDictionary.Add("PopupL36Body", "BIGSTICK + Wall = Panic!");
        stringDictionary.Add("PopupL37Title", "Spellbook Library");
        stringDictionary.Add("PopupL37Body", "Try any of the other Spell books? Visit the store or Necro research tab!");
        stringDictionary.Add("PopupL38Title", "BIGSTICKS");
        stringDictionary.Add("PopupL38Body", "Many BIGSTICKS approaching....they look spread out.... cross fingers.");
        stringDictionary.Add("PopupL39Title", "Necro Tower Tip");
        stringDictionary.Add("PopupL39Body", "Upgrading your Necro helps you kill things... duh.");
        stringDictionary.Add("PopupL40Title", "Maelnik's Journal");
        // The escaped \" sequences become literal quotation marks in the returned text. They have
        // no meaning to InsertStrings or the pluralization pass.
        stringDictionary.Add("PopupL40Body", "\"Having a wonderful time, wish you were here\" -Maelnik");
        stringDictionary.Add("PopupL41Title", "Side Pot");
        // The "100,000" here is part of the template text, not an inserted argument. It sits
        // before no plural marker, so it affects nothing.
        stringDictionary.Add("PopupL41Body", "Zombies and Necromancer caught gambling.  Necromancer up 100,000 gold.");
        stringDictionary.Add("PopupL42Title", "Wheel of Despair Tip");
        stringDictionary.Add("PopupL42Body", "Don't forget your Bonus ability, it can really help");
        stringDictionary.Add("PopupL43Title", "When Axe Attacks");
        stringDictionary.Add("PopupL43Body", "Stumbled onto Axemen training barracks");
        stringDictionary.Add("PopupL44Title", "Scouting Report");
        stringDictionary.Add("PopupL44Body", "No Scouting Report available...");
        stringDictionary.Add("PopupL45Title", "The 99 Percent");
        stringDictionary.Add("PopupL45Body", "If you're running out of money, don't blame the rich!");
        stringDictionary.Add("PopupL46Title", "Feeling The Pressure?");
        stringDictionary.Add("PopupL46Body", "Need a boost? Head to the Store!");
        stringDictionary.Add("PopupL47Title", "Scouting Report");
        stringDictionary.Add("PopupL47Body", "Lots of ground troops, could be hiding something.");
        stringDictionary.Add("PopupL48Title", "Pacing Tip");
        stringDictionary.Add("PopupL48Body", "Otto is trying to wear you down, but it smacks of desperation.");
        stringDictionary.Add("PopupL49Title", "Maelnik's Journal");
        stringDictionary.Add("PopupL49Body", "Necro keeps asking \"Are we there yet?\". Zombies keep asking \"Braaaaaains?\"");
        stringDictionary.Add("PopupL50Title", "Maelnik's Journal");
        stringDictionary.Add("PopupL50Body", "Maelnik: \"Red alert!  I need more pie!\"");
        stringDictionary.Add("PopupL51Title", "Scouting Report");
        stringDictionary.Add("PopupL51Body", "Note from Otto:  \"Your evil is weak sauce\"");
        stringDictionary.Add("PopupL52Title", "Scouting Report");
        stringDictionary.Add("PopupL52Body", "Note from Otto:  \"Do you really think you can take me?\"");
        stringDictionary.Add("PopupL53Title", "Scouting Report");
        stringDictionary.Add("PopupL53Body", "Note from Otto:  \"How many Bigsticks does it take?  Well here is a boat load.\"");
        stringDictionary.Add("PopupL54Title", "Scouting Report");
        stringDictionary.Add("PopupL54Body", "Note from Otto: \"Uh...friends?\"");
        stringDictionary.Add("PopupL55Title", "Scouting Report");
        stringDictionary.Add("PopupL55Body", "Note from Otto:  \"Don't come any closer, i know kung-fu\"");
        stringDictionary.Add("PopupL56Title", "Scouting Report");
        stringDictionary.Add("PopupL56Body", "Note from Otto:  \"You call that a castle?  /yawn\"");
        stringDictionary.Add("PopupL57Title", "Scouting Report");
        stringDictionary.Add("PopupL57Body", "Note from Otto: \"Hammer time!\"");
        stringDictionary.Add("PopupL58Title", "Scouting Report");
        stringDictionary.Add("PopupL58Body", "Note from Otto: \"Prepare to die! (again)");
        stringDictionary.Add("PopupL59Title", "Scouting Report");
        stringDictionary.Add("PopupL59Body", "Note from Otto:  \"Well, it is down to it now.  Have at you!\"");
        stringDictionary.Add("PopupL60Title", "Enter the Junk Titan");
        stringDictionary.Add("PopupL60Body", "Note from Otto:   \"Whatever you do, don't flick the bombs!\"");

        // The research sub-descriptions mix plain text with "[0]" placeholders. The Locked
        // variants need one argument passed to GetString. If none is passed, InsertStrings runs
        // zero iterations and the literal "[0]" remains in the output.
        stringDictionary.Add("ResearchWallSubDescOnly", "Protects the Stronghold");
        stringDictionary.Add("ResearchGenericSubDescLocked", "Unlocks at Level [0]");
        stringDictionary.Add("ResearchPitSubDescUnlocked", "Extracts Souls From Enemies");
        stringDictionary.Add("ResearchLabSubDescUnlocked", "Unlocks new abilities");
        stringDictionary.Add("ResearchZombSubDescUnlocked", "Shoots at attacking enemies");
        stringDictionary.Add("ResearchNecroSubDescUnlocked", "Deadly Spellcaster");
        stringDictionary.Add("ResearchGiantSubDescLocked", "Available for hire at level [0]");
        stringDictionary.Add("ResearchGiantSubDescLockedHire", "Hire him for some diamonds");
        stringDictionary.Add("ResearchGiantSubDescUnlocked", "Hurls Large Boulders");

        // This text is the same as the HelpPopupLowGold and HelpPopupLowDiamonds pairs, but stored
        // under separate keys, so updates must be made in each place.
        stringDictionary.Add("PopupCurrencyInsuffTitle", "Not Enough Gold");
        stringDictionary.Add("PopupCurrencyInsuffBody", "You do not have enough gold to buy this. Earn some more or visit the store.");
        stringDictionary.Add("PopupDiamondsInsuffTitle", "Not Enough Diamonds");
        stringDictionary.Add("PopupDiamondsInsuffBody", "You do not have enough diamonds to buy this. You can go to the store tab to get some, though.");
        stringDictionary.Add("PopupFirstSoulBombTitle", "Release the Soul!");
        stringDictionary.Add("PopupFirstSoulBombBody", "You've released the soul bomb and now it awaits your orders. Hit the button again to make it explode!");

        // These single-word status labels are looked up like any other key and return unchanged
        // when no arguments are given.
        stringDictionary.Add("PopupPurchLocked", "Locked");
        stringDictionary.Add("PopupPurchUnlocked", "Unlocked");

        stringDictionary.Add("PopupPurchWallHealthTitle", "Wall Health");
        stringDictionary.Add("PopupPurchWallHealthBody", "The amount of damage your wall can take before it falls.");
        // The Bonus entries carry one "[0]" slot. For example,
        // GetString("PopupPurchWallHealthBonus", 500) calls ToString on 500 and returns "Max
        // Health 500".
        stringDictionary.Add("PopupPurchWallHealthBonus", "Max Health [0]");
        stringDictionary.Add("PopupPurchWADTitle", "Wall Auto-Defense");
        stringDictionary.Add("PopupPurchWADBody", "A pair of fiery dragon's heads adorn your walls and blast fire occasionally at enemies near your wall.");

        stringDictionary.Add("PopupPurchSPDepthTitle", "Depth");
        stringDictionary.Add("PopupPurchSPDepthBody", "The maximum number of souls you can hold in your soul pit.");
        // The word "souls" here is written in plain plural form rather than with a "soul(s)"
        // marker, so FixPluralization leaves it unchanged whatever number is inserted.
        stringDictionary.Add("PopupPurchSPDepthBonus", "Can hold up to [0] souls");
        stringDictionary.Add("PopupPurchSPWidthTitle", "Width");
        stringDictionary.Add("PopupPurchSPWidthBody", "How many enemies can be converted to souls at a time.");
        stringDictionary.Add("PopupPurchSPWidthBonus", "Can convert [0] enemies at a time.");
        stringDictionary.Add("PopupPurchSPPhTitle", "Ph");
        stringDictionary.Add("PopupPurchSPPhBody", "Causes the soul Pit to extract souls from enemies faster.");

        stringDictionary.Add("PopupPurchLabSoulBombTitle", "Soul Bomb");
        stringDictionary.Add("PopupPurchLabSoulBombBody", "An explosive soul that damages enemies.");
        stringDictionary.Add("PopupPurchLabSoulBombBonus", "Costs [0] souls to activate.");
        stringDictionary.Add("PopupPurchLabGGTitle", "GhouGlue");
        // The cost of 5 in this body is fixed text. Only the matching Bonus entry takes an
        // inserted value.
        stringDictionary.Add("PopupPurchLabGGBody", "Repairs your wall and heals your Necro in battle. Costs 5 souls to activate.");
        stringDictionary.Add("PopupPurchLabGGBonus", "Repairs [0] HP over 5 seconds.");
        stringDictionary.Add("PopupPurchLabSoulStormTitle", "Soul Storm");
        stringDictionary.Add("PopupPurchLabSoulStormBody", "Kills enemies other than boss units, generating soul shards. Can be used once per level.");

        stringDictionary.Add("PopupPurchZBunkBedsTitle", "Bunk beds");
        stringDictionary.Add("PopupPurchZBunkBedsBody", "The maximum number of archers you can have. Having more than 5 archers gives a bonus to attack.");
        stringDictionary.Add("PopupPurchZBunkBedsBonus", "Max archers [0]");
        stringDictionary.Add("PopupPurchZDrawSpeedTitle", "Draw Speed");
        stringDictionary.Add("PopupPurchZDrawSpeedBody", "How frequently your zombie archers fire.");
        // Inserted values go through ToString, which formats floating-point numbers in the current
        // culture. For example, 1.5 can appear as "1,5" in cultures that use a comma decimal
        // separator.
        stringDictionary.Add("PopupPurchZDrawSpeedBonus", "Fires every [0] seconds.");
        stringDictionary.Add("PopupPurchZPukeTitle", "Zombie Puke");
        stringDictionary.Add("PopupPurchZPukeBody", "Unlocks the Zombie Puke ability which deals damage to enemies close to your wall. Costs 1 soul to activate.");
        stringDictionary.Add("PopupPurchZFireArrowsTitle", "Fire Arrows");
        stringDictionary.Add("PopupPurchZFireArrowsBody", "Unlocks Fire Arrows for your zombie archers, increasing the damage they deal to enemies.");

        stringDictionary.Add("PopupPurchNecroHealthTitle", "Health");
        stringDictionary.Add("PopupPurchNecroHealthBody", "How much damage your Necromancer can take before it dies.");
        stringDictionary.Add("PopupPurchNecroHealthBonus", "Max health [0]");
        stringDictionary.Add("PopupPurchNecroIntTitle", "Intelligence");
        stringDictionary.Add("PopupPurchNecroIntBody", "The maximum amount of mana your necromancer can have.");
        stringDictionary.Add("PopupPurchNecroIntBonus", "Max mana [0]");
        stringDictionary.Add("PopupPurchNecroWillTitle", "Willpower");
        stringDictionary.Add("PopupPurchNecroWillBody", "How strong your necromancer's mana regeneration is.");
        // This template has two slots. GetString("PopupPurchNecroWillBonus", 3, 2) replaces "[0]"
        // with "3" and then "[1]" with "2", giving "Regenerates 3 mana every 2s.".
        stringDictionary.Add("PopupPurchNecroWillBonus", "Regenerates [0] mana every [1]s.");

        stringDictionary.Add("PopupPurchGiantArmTitle", "Arm Strength");
        stringDictionary.Add("PopupPurchGiantArmBody", "How large the boulder's area of effect is.");
        stringDictionary.Add("PopupPurchGiantArmBonus", "Boulder AOE [0]");
        stringDictionary.Add("PopupPurchGiantBackTitle", "Back Strength");
        stringDictionary.Add("PopupPurchGiantBackBody", "How quickly the Giant throws boulders.");
        stringDictionary.Add("PopupPurchGiantBackBonus", "Throws a boulder every [0]s.");
        stringDictionary.Add("PopupPurchGiantSHTitle", "Shale Hail");
        stringDictionary.Add("PopupPurchGiantSHBody", "Unlocks the giant having a chance of throwing 3 boulders instead of 1.");

        // The prize help entries are Title/Body pairs numbered 0 through 14. Number 0 holds the
        // instructions page and 1 to 14 describe the prizes.
        stringDictionary.Add("PopupPrize0HelpTitle", "Instructions");
        stringDictionary.Add("PopupPrize0HelpBody", "To spin the wheel, simply drag down on the lever. The first spin is free, but each spin after that will cost you 5 souls. The following pages describe what you can get");
        stringDictionary.Add("PopupPrize1HelpTitle", "Nothing");
        stringDictionary.Add("PopupPrize1HelpBody", "The gift that speaks for itself, you've won absolutely nothing. You could always spin again, if you have the souls for it.");
        stringDictionary.Add("PopupPrize2HelpTitle", "+5 Souls");
        stringDictionary.Add("PopupPrize2HelpBody", "Settle with this gift and you can gain five souls by pressing the gift button the next time you're in battle... but why just settle when you could spin again?");
        stringDictionary.Add("PopupPrize3HelpTitle", "Destroy Fliers");
        stringDictionary.Add("PopupPrize3HelpBody", "Deploy this gift in battle and any fliers on the screen will explode. Be careful though, make sure you get enough fliers on the screen for it to be worth it!");
        stringDictionary.Add("PopupPrize4HelpTitle", "Destroy Siege Engines");
        stringDictionary.Add("PopupPrize4HelpBody", "Deploy this gift in battle and any cannons or hammers on the screen will explode. Make sure you get enough of them on the screen before you press the button, though!");
        stringDictionary.Add("PopupPrize5HelpTitle", "Double Archer Damage");
        stringDictionary.Add("PopupPrize5HelpBody", "Deploy this gift in battle and archers will deal twice their usual damage for 10 seconds.");
        stringDictionary.Add("PopupPrize6HelpTitle", "Infinite Mana");
        stringDictionary.Add("PopupPrize6HelpBody", "Deploy this gift in battle and Maelnik, with his infinite mana, will replace the necromancer atop his tower for 10 seconds. Spells work the exact same way, but no");
        stringDictionary.Add("PopupPrize7HelpTitle", "Wall Invulnerability");
        stringDictionary.Add("PopupPrize7HelpBody", "Deploy this gift in battle and your wall will take no damage for 10 seconds. If you are in a lot of trouble, repair while your wall is invincible.");
        stringDictionary.Add("PopupPrize8HelpTitle", "Demon Shield");
        stringDictionary.Add("PopupPrize8HelpBody", "Deploy this gift in battle and a demon will rise from the ground and form a 500HP shield to protect your wall from damage. Once his HP is gone, so is he.");
        stringDictionary.Add("PopupPrize9HelpTitle", "Demon Spawn");
        stringDictionary.Add("PopupPrize9HelpBody", "Deploy this gift in battle and receive the aid of a demon in crushing your enemies. For 10 seconds a demon will smash anything on the ground into a fine powder.");
        stringDictionary.Add("PopupPrize10HelpTitle", "Bomb Arrows");
        stringDictionary.Add("PopupPrize10HelpBody", "Deploy this gift in battle and archers will attach bombs to thier arrows for 10 seconds, dealing explosive damage upon contact.");
        stringDictionary.Add("PopupPrize11HelpTitle", "Soul Harvest");
        stringDictionary.Add("PopupPrize11HelpBody", "Deploy this gift in battle to cause fallen enemies to drop soul shards for 30 seconds. Collect 3 shards to gain an extra soul to your soul wallet.");
        stringDictionary.Add("PopupPrize12HelpTitle", "Soul Void");
        stringDictionary.Add("PopupPrize12HelpBody", "Deploy this gift to cause soul abilities to not consume souls for 10 seconds.");
        stringDictionary.Add("PopupPrize13HelpTitle", "Flick Everything");
        stringDictionary.Add("PopupPrize13HelpBody", "Deploy this gift in battle to make hammers, cannons, and fliers flickable for 10 seconds. Big-stick enemies are not affected by this ability.");
        stringDictionary.Add("PopupPrize14HelpTitle", "+50 Diamonds");
        stringDictionary.Add("PopupPrize14HelpBody", "Deploy this gift in battle and receive 50 diamonds to use on upgrades and units between levels.");

        // This pair repeats the HelpPopupNecroDied title and body under its own keys.
        stringDictionary.Add("PopupAlertNecroTitle", "Necromancer Down");
        stringDictionary.Add("PopupAlertNecroBody", "Your necromancer died during the battle. Be sure to revive him in the army tab so he can be used in the next fight.");
    }

    /// <summary>
    /// Returns the finished text for a key. The steps are: look up the template, fill numbered
    /// placeholders from the extra arguments, then resolve plural markers. With no extra arguments,
    /// replacementStrings is an empty array, so no placeholder is filled. For example, a template
    /// "[0] soul(s)" called with 1 becomes "1 soul(s)" and then "1 soul".
    /// </summary>
    public static string GetString(string key, params object[] replacementStrings)
    {
        // ContainsKey followed by the indexer does two lookups with the same exact, case-sensitive
        // match. A key that differs only in case goes to the missing-string branch.
        if(stringDictionary.ContainsKey(key))
        {
            // Insertion must come before pluralization. If markers were resolved first, the word
            // before the marker would still be "[0]", which int.TryParse rejects, so the marked
            // word would always be made plural.
            return FixPluralization(InsertStrings(stringDictionary[key], replacementStrings));
        }
        else
        {
            // When the key is absent, the method does not throw. It reports the key through
            // DebugAssert with a hint about spelling, then still returns text the UI can show.
            DebugAssert(false, "Missing String: " + key + ". Ensure that key is added to string list and that the key is not misspelled.");
            // The fallback text is returned directly and never passes through InsertStrings or
            // FixPluralization, so any arguments given are ignored in this case.
            return "Missing String: " + key;
        }

        
    }

    /// <summary>
    /// Fills numbered placeholders: argument a replaces every "[a]" in the template. Arguments
    /// beyond the highest placeholder are ignored. Placeholders with no matching argument stay as
    /// literal "[n]" text.
    /// </summary>
    static string InsertStrings(string startingString, object[] replacementStrings)
    {
        // Indices run from 0 up to one less than the argument count, in order. An argument count
        // of zero leaves the template unchanged.
        for(int a = 0; a < replacementStrings.Length; a++)
        {
            // The Contains test means ToString is only called for arguments whose placeholder
            // actually appears in the template.
            if(startingString.Contains("[" + a + "]"))
            {
                // Replace substitutes every occurrence, so a template that uses "[0]" twice gets
                // the same value in both spots. The slots are filled in index order, so if the
                // value inserted for "[0]" itself contains "[1]", the next iteration replaces that
                // too.
                startingString = startingString.Replace( "[" + a + "]", replacementStrings[a].ToString() );
            }
        }

        return startingString;
    }

    /// <summary>
    /// Resolves "(s)" markers first and "(es)" markers second, each in its own full pass over the
    /// string. For example, "3 box(es)" becomes "3 boxes" and "1 box(es)" becomes "1 box". The
    /// "(es)" marker does not contain the text "(s)", so the first pass leaves it for the second.
    /// </summary>
    static string FixPluralization(string startingString)
    {
        startingString = ReplaceParenPluralization(startingString, "s");
        startingString = ReplaceParenPluralization(startingString, "es");

        return startingString;
    }

    /// <summary>
    /// Removes the given "(suffix)" marker from the text, one word at a time. It decides singular
    /// or plural from the word just before the marked word. After each change it re-splits the
    /// string, so the next marker is found in the updated text.
    /// </summary>
    static string ReplaceParenPluralization(string startingString, string subString)
    {
        // The loop repeats until no marker with this suffix remains anywhere in the string. Each
        // pass through the inner for-loop changes at most one marked word.
        while (startingString.Contains("(" + subString + ")"))
        {
            // Words are separated only by single spaces. Punctuation stays attached, so "2
            // soul(s)." still works: the marked word is "soul(s).", the word before it is "2", and
            // the result is "2 souls.". A double space produces an empty word, which int.TryParse
            // rejects.
            string[] words = startingString.Split(' ');

            // The search starts at the second word because each candidate needs a preceding word
            // to serve as its count.
            for (int a = 1; a < words.Length; a++)
            {
                if (words[a].Contains( "(" + subString + ")"))
                {
                    int itemCount = 0;
                    // int.TryParse accepts only whole numbers in the current culture. "2" parses,
                    // but "2.5", "1," or an empty word do not, and those fall through to the
                    // plural branch.
                    if (int.TryParse(words[a - 1], out itemCount))
                    {
                        // Any count other than exactly 1 is treated as plural, including 0 and
                        // negative values. For example, "0 soul(s)" becomes "0 souls" and "1
                        // soul(s)" becomes "1 soul".
                        if (itemCount != 1)
                        {
                            // Turns the marker into the bare suffix, so "box(es)" becomes "boxes"
                            // and "soul(s)" becomes "souls".
                            string wordWithPluralization = words[a].Replace("(" + subString + ")", subString);
                            // After the string changes, the words array no longer matches it. The
                            // break returns control to the while loop, which splits the string
                            // again before looking for another marker.
                            startingString = startingString.Replace(words[a], wordWithPluralization);
                            break;
                        }
                        else
                        {
                            // For a count of exactly 1, the marker is removed entirely, leaving
                            // the singular form of the word.
                            string singleWord = words[a].Replace("(" + subString + ")", string.Empty);
                            startingString = startingString.Replace(words[a], singleWord);
                            break;
                        }
                    }
                    else
                    {
                        // When the preceding word is not a number, the plural form is the default,
                        // so "many soul(s)" becomes "many souls".
                        string wordWithPluralization = words[a].Replace("(" + subString + ")", subString);
                        startingString = startingString.Replace(words[a], wordWithPluralization);
                        break;
                    }
                }
            }
        }
        
        // At this point no marker with this suffix remains. Markers with the other suffix are
        // handled by the second call in FixPluralization.
        return startingString;
    }
}
