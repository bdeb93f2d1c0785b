/*
 * Holds the game's shared enumerations: sticker and album kinds, minigames, locations, in-app
 * purchase types and log keys, characters, NPCs, interactive scene objects and world states. None
 * of them has a Flags attribute, and only Portals gives explicit values. In every other enum a
 * member's number is its zero-based position, so reordering or inserting a member changes the
 * number of every member after it. Several enums describe overlapping sets, such as locations and
 * FX locations or in-app types and characters, in different orders, so their integer values do not
 * match across types.
 */
using System;

namespace DRARITEC.DormeNo {
    /// <summary>
    /// Simple is 0, so an unassigned sticker type reads as Simple.
    /// </summary>
    public enum StickerTypes {
        Simple,
        Rare,
        Golden,
    }
    
    public enum StickerStates {
        Opened,
        Sticked,
    }
    
    public enum StickerPackTypes {
        Simple,
        Premium,
        Perdefined
    }
    
    /// <summary>
    /// None is 0, so default(Comics) means no comic; the seven character comics run from 1
    /// (ComicsLeo) to 7 (ComicsKino).
    /// </summary>
    public enum Comics {
        None,
        ComicsLeo,
        ComicsTig,
        ComicsYara,
        ComicsMila,
        ComicsMartik,
        ComicsWilly,
        ComicsKino,
    }
    
    /// <summary>
    /// Chests and characters share one numbering: Chest30 0, Kino 1, Chest80 2, Chest100 3, Kuba 4.
    /// </summary>
    public enum AlbumPrizes {
        Chest30,
        Kino,
        Chest80,
        Chest100,
        Kuba,
    }
    
    /// <summary>
    /// The single member PandigaHome1Area is 0 and is also the default.
    /// </summary>
    public enum WorldInteractiveObjectTypes {
        PandigaHome1Area
    }
    
    
    /// <summary>
    /// Seven members numbered 0 (SelectChar) to 6 (FromCharacterSelectionWhenAnyCharPurchased).
    /// </summary>
    public enum FromInAppChar {
        SelectChar,
        OnLocationChar,
        RelocationChar,
        SelectCharSleep,
        GuestCharacter,
        FromCharacterSelection,
        FromCharacterSelectionWhenAnyCharPurchased
    }

    /// <summary>
    /// None is 0. Most minigame kinds appear twice with a character suffix, such as Catch_Leo 1 and
    /// Catch_Mila 2, while the later ones from Snowfall (11) to Snakes (14) have one member each.
    /// </summary>
    public enum MiniGame {
        None,
        Catch_Leo,
        Catch_Mila,
        Labyrinth_Mila,
        Labyrinth_Leo,
        Simon_Mila,
        Simon_Tig,
        Memory_Leo,
        Memory_Yara,
        Runner_Tig,
        Runner_Yara,
        Snowfall,
        FindPath,
        Rafting,
        Snakes
    }

    /// <summary>
    /// Fixed is 0, so it is the default category.
    /// </summary>
    public enum MinigameCategoty {
        Fixed,
        Random
    }

    /// <summary>
    /// Ordered differently from Locations: FX_Cave is 0 here but LOC_Cave is 2 there, and FX_Swamp
    /// is 6 while LOC_Swamp is 9.
    /// </summary>
    public enum FxLocationNames {
        FX_Cave,
        FX_Cliffs,
        FX_Forest,
        FX_Glade,
        FX_Hills,
        FX_Winter,
        FX_Swamp
    }

    /// <summary>
    /// LOC_Glade is 0 and so is the default; LOC_Swamp, declared last, is 9.
    /// </summary>
    public enum Locations {
        LOC_Glade,
        LOC_Forest,
        LOC_Cave,
        LOC_Hills,
        LOC_Test,
        LOC_Cliffs,
        LOC_Cave2,
        LOC_Winter,
        RunnerProto,
        LOC_Swamp
    }

    /// <summary>
    /// Mixes single characters (Tig 0, Yara 1, Mila 2, Martik 6, Willy 7) with the non-character
    /// entries All, Chest and CharsDiscount; Tig is 0 here but 1 in CharacterType.
    /// </summary>
    public enum InAppType {
        Tig,
        Yara,
        Mila,
        All,
        Chest,
        CharsDiscount,
        Martik,
        Willy
    }

    /// <summary>
    /// Leo (0), Kuba and Kino have no matching InAppType member.
    /// </summary>
    public enum CharacterType {
        Leo,
        Tig,
        Yara,
        Mila,
        Kuba,
        Kino,
        Willy,
        Martik
    }

    /// <summary>
    /// The explicit values equal the implicit ones, so P0 to P5 are simply 0 to 5.
    /// </summary>
    public enum Portals
    {
        P0 = 0,
        P1 = 1,
        P2 = 2,
        P3 = 3,
        P4 = 4,
        P5 = 5
    }

    /// <summary>
    /// The willy pair is declared buy before show, so char_willy_buy is 12 and char_willy_show is
    /// 13, unlike the show-then-buy order of the other characters.
    /// </summary>
    public enum IAPLogKeys {
        char_pack_show,
        char_pack_buy,
        char_pack_discount_show,
        char_pack_discount_buy,
        char_tig_show,
        char_tig_buy,
        char_mila_show,
        char_mila_buy,
        char_yara_show,
        char_yara_buy,
        char_martik_show,
        char_martik_buy,
        char_willy_buy,
        char_willy_show,
        album_show,
        album_open,
        prem_chests_show,
        prem_chests_buy,
        error_key,
        goals,
        secret_chest
    }

    /// <summary>
    /// Most names are snake case; the last two carry a LogVals_ prefix and are 10 and 11.
    /// </summary>
    public enum IAPLogVals {
        char_select,
        on_location,
        relocation,
        days_played,
        info,
        no_info,
        error,
        char_select_sleep,
        find_secret_chest,
        guest_npc,
        LogVals_chests_noTrigger,
        LogVals_chests_trigger,
    }

    public enum IAPGroups {
        IAP,
        Minigame,
        Random_quest,
        Album
    }

    /// <summary>
    /// None is 0 and FeoZoneStuck, the last of 264 members, is 263. Related objects are spread out,
    /// with Harz at 38 and Harz2 at 123, so adding new members at the end keeps every earlier
    /// number.
    /// </summary>
    public enum SceneInteractiveObjects {
        None,
        Pandiga,
        Berry,
        FallenTree,
        CatchMinigame,
        SeedToCollect,
        Ground,
        WaterPool,
        Water,
        LocationExit,
        Plant,
        SeedToPlant,
        Pcheluh,
        Butterfiles,
        Leo,
        Tig,
        Yara,
        Mila,
        GladeQuest1Path,
        GladeQuest2Path,
        GladeQuest2PathInverse,
        GladeQuest3Path,
        GladeQuest3PathInverse,
        GladeQuest4Path,
        GladeQuest5Path,
        GladeQuest5PathInverse,
        GladeQuest6Path,
        GladeQuest6PathInverse,
        GladeQuest7Path,
        GladeQuest7PathInverse,
        GladeQuest8Path,
        WakeFlower,
        Trash,
        MagicTree1,
        MagicTree2,
        MagicTree3,
        Treasure,
        Beear2,
        Harz,
        LizardGroup2,
        LizardGroup,
        WaterFlowers,
        Bugs,
        GirlLizard,
        Gheoda,
        GheodaCrystal,
        Blackthorn,
        Bat,
        LittleBat,
        MushroomTree,
        Mushrooms,
        Cristals1,
        Cristals2,
        Cristals3,
        TreasureBox,
        Bird,
        Bush1,
        Bush2,
        Bush3,
        Boulder,
        HillTree1,
        ForestQuest1Path,
        ForestQuest2Path,
        ForestQuest2PathInverse,
        ForestQuest4Path,
        ForestQuest4PathInverse,
        ForestQuest5Path,
        ForestQuest6Path1,
        ForestQuest6Path2,
        ForestQuest6Path3,
        ForestQuest7Path,
        Ground2,
        Bear2,
        ForestQuest6Path0,
        MinigameHills,
        Bat2,
        Hive,
        BatEyes,
        BatCave,
        ForestQuest6Path1Adv,
        ForestQuest6Path2Adv,
        HillBranches1,
        HillBranches2,
        HillBranches3,
        HillTree2,
        HillTree3,
        GameplayInterface,
        CaveQuest1Path,
        CaveQuest2Path,
        CaveQuest3Path,
        CaveQuest3PathReverse,
        CaveQuest4Path,
        CaveQuest4PathReverse,
        CaveQuest5Path,
        CaveQuest6Path0Adv,
        CaveQuest6Path1,
        CaveQuest6Path1Adv,
        CaveQuest6Path2,
        CaveQuest6Path2Adv,
        CaveQuest6Path3,
        CaveQuest6Path3Adv,
        CaveSmall,
        HillsQuest1Path,
        HillsQuest2Path1,
        HillsQuest2Path2,
        HillsQuest2Path3,
        HillsQuest3Path,
        HillsQuest4Path,
        HillsQuest5Path,
        HillsQuest6Path,
        HillsQuest7Path,
        HillNestBreak,
        HillNest,
        CliffsQuest1Path,
        CliffsQuest2Path,
        CliffsQuest2PathReverse,
        CliffsQuest3Path,
        CliffsQuest3PathReverse,
        CliffsQuest4Path,
        CliffsQuest4PathReverse,
        CliffsQuest5Path,
        CliffsQuest6Path,
        CliffsQuest7Path,
        Harz2,
        Harz3,
        HillsQuest6PathReverse,
        MinigameCliffs,
        Gems,
        Strawberry,
        CaveQuest7Path,
        DubMinigame,
        FallTreeActivationZone,
        MinigameGlade,
        Kuba,
        GladePlantWatering,
        LittleBatRandQuest,
        HillRandBranches1,
        HillRandBranches2,
        HillRandBranches3,
        HillRandTree1,
        HillRandTree2,
        HillRandTree3,
        HarzRunner,
        BerryRandQuest,
        EggsInNestBreak,
        WaterFlowerRandQ,
        Harzes,
        Beaver,
        Bunny,
        Deer,
        Owl,
        Salmon,
        Squirrel,
        Blowball,
        Carrots,
        Ginseng,
        Mushrooms2,
        Nut,
        PurpleBush,
        Shell,
        ViburnumBerries,
        SquirrelLittle,
        Lizard_1,
        Lizard_2,
        Lizard_3,
        LizardGroupRand,
        Spider,
        WebCleaning,
        WebCleaningUi,
        Martik,
        Kino,
        Willy,
        Vyushka,
        Zaviruha,
        Wolf,
        Bullfinch,
        Icicle,
        Shine,
        Cone,
        ScareWolf,
        DenBear,
        Snowball1,
        SpruceBranches,
        WinterQuest0Path,
        WinterQuest1Path,
        WinterQuest1PathBack,
        WinterQuest2Path,
        WinterQuest2PathBack,
        WinterQuest3Path1,
        WinterQuest4Path,
        WinterQuest5Path,
        WinterQuest5PathBack,
        WinterQuest6Path,
        WinterQuest6PathBack,
        WinterQuest7Path,
        WinterQuest7PathBack,
        WinterQuest8Path1,
        Snowbank1,
        Snowbank2,
        Snowbank3,
        Snowball2,
        Snowball3,
        Icicles,
        Snowballs,
        SpruceBranchesHeap,
        IciclesUI,
        QuestCamera,
        SnowForDen,
        WinterMinigame,
        BullfinchFlock1,
        BullfinchFlock2,
        BullfinchFlock3,
        WinterQuest3Path2,
        WinterQuest3PathBack,
        WinterQuest8PathBack,
        IceRock,
        IceGem,
        WinterQuest8Path2,
        WinterQuest8Path3,
        WinterQuest8Path4,
        Watchers,
        WinterQuest8Path5,
        Poloz,
        Feofan,
        SwampQuest1Path1,
        ReedSecretWay,
        BoulderSwamp,
        Hummocks1,
        Hummocks2,
        LilyRare,
        SwampQuest1Path2,
        SwampQuest1Path3,
        SwampQuest1Path4,
        SwampQuest2Path2,
        SwampQuest3Path1,
        SwampQuest3Path2,
        SnakeMinigame,
        SwampQuest4Path1,
        SwampQuest4Path2,
        SwampQuest4Path3,
        PurpleMint,
        Mosquitos,
        SwampQuest5Path2,
        SwampQuest5Path3,
        SwampQuest6Path1,
        SwampQuest6Path2,
        SwampQuest6Path3,
        SwampQuest6Path4,
        SwampQuest6Path5,
        SwampQuest6Path6,
        SearchPlace1,
        SearchPlace2,
        SearchPlace3,
        GinsengKing,
        SnagFall,
        FoliageSecretPlace,
        SnakeSmall,
        SwampQuest7Path1,
        SwampQuest7Path2,
        PolozDrag,
        FeofanNestUpgrade,
        PolozZone,
        FeoZone,
        FeoZoneStuck
    }

    /// <summary>
    /// Values are notsend 0, sendbuy 1 and solved 2, so notsend is the default.
    /// </summary>
    public enum IAPLogBuy {
        notsend,
        sendbuy,
        solved
    }

    /// <summary>
    /// The trailing numbers in the member comments are the implicit values written with a leading
    /// dash, so an inserted member would leave them out of step.
    /// </summary>
    public enum Npcs {
        Pandiga,            // panda               -0
        Pcheluh,            // bizzy bee           -1
        Bird,               // bird                -2
        Bat,                // big bat             -3
        Lizard,             // blue lizard         -4
        Harz,               // large rabbit        -5
        Lizard2,            // lilac lizard        -6
        Lizard3,            // yellow lizard       -7
        Lizard4,            // orange lizard       -8
        Harz2,              // black rabbit        -9
        Harz3,              // white rabbit        -10
        LittleBat,          // small bat           -11
        Beaver1,            // sunny beaver        -12
        Beaver2,            // dark beaver         -13
        Bunny,              // lilac bunny         -14
        Deer,               // deer                -15
        Owl,                // owl                 -16
        Salmon,             // salmon              -17
        Squirrel1,          // ginger squirrel     -18
        Squirrel2,          // dark squirrel       -19
        Spider,             // spider              -20
        Vyushka,            // bullfinch           -21
        Zaviruha,           // bullfinch           -22
        Wolf,               // wolf                -23
        Bullfinch,          // bullfinch           -24
        Poloz,              // poloz               -25
        Feofan              // feofan              -26
    }
    
    /// <summary>
    /// NONE is last at 6, so default(WorldStates) is CAVE, not NONE.
    /// </summary>
    public enum WorldStates {
        CAVE,
        FOREST_PLAINS,
        FOREST,
        CLIFFS,
        HILLS,
        GODMODE,
        NONE
    }

    public enum GlobalActions {
        RESTART,
        BACK_TO_POST_INIT
    }
}
