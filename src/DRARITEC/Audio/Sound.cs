/*
 * Lists every sound cue the game can request, from UI taps and ambience to minigame, creature and
 * character sounds. Most members take implicit values, and a few explicit values reset the count
 * so later groups start at fixed numbers. None sits at -1 so that Tap, the first real cue, is 0.
 */
using UnityEngine;

namespace DRARITEC.Audio {
    public enum Sound {
        /// <summary>
        /// Because None is -1, the zero value and default(Sound) is Tap, so an unassigned Sound
        /// field reads as Tap rather than None.
        /// </summary>
        None = -1,

	    Tap,
	    Close,
	    PopupHide,
	    PopupShow,
	    ActionBar,
        AlbumComplete,
        AlbumPage,
        Ambient_Cave,
	    Ambient_Cliffs,
        Ambient_Forest,
        Ambient_Glade,
        Ambient_Hills,
        Bat_idle_break_2,
        BatsAppear,
        BatsEatShot,
        BatsEnemyAppear,
        BatsEnemyCatchRat,
        BatsEnemyCatchSnake,
        BatsFriendCatch,
        BatsFriendDissapear,
        BatsHealthBreak,
        BeetleFly,
        BeetleTap,
        Bird_panic,
        CardPasted,
        CardTake,
        CardTakeDouble,
        CardUpend,
        ChestOpen,
        ChestReward,
        Dig,
        Frog,
        /// <summary>
        /// GoalComplete jumps to 61 after Frog at 31, leaving 32 to 60 unassigned; every following
        /// member counts up from 61, so Yasher_idle ends at 142.
        /// </summary>
        GoalComplete = 61,
        Harz_idle_break,
        HarzAttack,
        HarzConeShot,
        HarzEnemyAppear,
        HarzEnemyHit,
        HarzFriendAppear,
        HarzFriendHit,
        HarzHealthBreak,
        Knock,
        Kuba_idle_break,
        LabiryntEnemyAttack,
        LabiryntExitGate,
        LabiryntHealthBreak,
        LabiryntHealthRestore,
        LabiryntHelpTip,
        LabiryntPickUp,
        LabiryntWalk,
        LeafShak,
        LeafShakingRun,
        LeafShakingTap,
        Leo_idle_break,
        Liana,
        MemoryLeavesEndGame,
        MemoryLeavesFlip,
        MemoryLeavesLevelEnd,
        MemoryLeavesNonPair,
        MemoryLeavesPair,
        MemoryLeavesStart,
        MemoryStonesFlip,
        MemoryStonesLevelEnd,
        MemoryStonesNonPair,
        MemoryStonesPair,
        MemoryStonesStart,
        Mila_idle_break,
        MiniGameEnd,
        MiniGameEndHighScore,
        MushroomSpore,
        MushroomTap,
        PageComplete,
        Pandiga_idle,
        Pandiga_idle_waving,
        Pcheluh_idle_break,
        Pcheluh_sleeping,
        PickUp,
        Plant_Set,
        PlantCut,
        Redyara_idle_break,
        River_Flow,
        RunMedium,
	    RunnerBreakTig,
        RunnerBreakYara,
        RunnerCoin,
        RunnerJumpTig,
        RunnerRun,
        RunnerRunYara,
        RunnerSwipe,
        RunnerTigStart,
        RunnerYaraStart,
        RunSmall,
	    SimonBirdMagenta,
        SimonBirdOrange,
        SimonBirdRed,
        SimonBirdRose,
        SimonBirdSuccess,
        SimonLizardBlue,
        SimonLizardGreen,
        SimonLizardMagenta,
        SimonLizardSuccess,
        SimonLizardYellow,
        StonesFall,
        Tig_sitting,
        TreeFall,
        Water_Drop,
        Water_Splash,
        Water_Take,
        Waterfall,
        Watering,
        WayCheckpoint,
        WindLeaves,
        WindRocks,
        Yasher_idle,

        // Personaji
        Cuba_hi,
        /// <summary>
        /// Cuba_hi takes 143 right after Yasher_idle, so Cuba_purr is 144.
        /// </summary>
        Cuba_purr,
        
        /// <summary>
        /// Leo_hi restarts at 174, leaving 145 to 173 unassigned; the character pairs then run up
        /// to Yara_purr at 181.
        /// </summary>
        Leo_hi = 174,
        Leo_purr,
        
        Mila_hi,
        Mila_purr,

        Tig_hi,
        Tig_purr,

        Yara_hi,
        Yara_purr,

        /// <summary>
        /// 182 is also the value Char_Chew would get implicitly after Yara_purr at 181, so the
        /// explicit number only holds it in place if members are added above.
        /// </summary>
        Char_Chew = 182,

        /// <summary>
        /// BirdsTakeOff skips to 185, leaving 183 and 184 unassigned.
        /// </summary>
        BirdsTakeOff = 185,
        
        /// <summary>
        /// CrystalPickUp skips to 194, leaving 186 to 193 unassigned, so Bear_snore_cold below is
        /// 195.
        /// </summary>
        CrystalPickUp = 194,

        /// <summary>
        /// From here all members are implicit, so inserting one in the middle shifts every value
        /// below it, while appending at the end keeps existing numbers.
        /// </summary>
        Bear_snore_cold,
        Wolf_howl,
        Run_Wolf,
        Scarecrow_steps,
        Scarecrow_done,

        Zaviruha_appears,
        Zaviruha_waves,
        
        Aurora_tone,
        
        Pine_shake,
        
        Bear_lair_fix,
        Bear_lair_spy,
        Snow_off,
        Ice_break,
        
        RunMedium_snow,
        RunSmall_snow,

        Kino_Flying,

        Martik_purr,
        Kino_purr,
        Martik_hi,
        Kino_hi,

        Bullfinch_idle_break,
        Vyushka_idle_break,
        Zaviruha_idle_break,

        Vyushka_hi,
        Zaviruha_hi,

        Snow_falling,
        Snow_rustle,

        Snowball_making,

        Branch_crunch_far,
        Branch_crunch_near,

        Bear_snore_normal,

        SnowfallGetSnowflake,
        SnowfallWalk,
        SnowfallHit_1,
        SnowfallHit_2,
        SnowfallFail,
        SnowfallDustOff,
        SnowfallAngry,

        FindpathNewLevel,
        FindpathTurn,
        FindpathBlock,
        FindpathSolved,
        FindpathWalk,
        FindpathSucceed,
        FindpathFail,
        FindpathSnowCollapse,

        Bullfinch_idle_active,

        Ambient_Birds,
        Ambient_Winter,

        Cuba_idle_break,

        Ambient_Swamp,
        Swamp_bubble,
        Frog_random,
        Dragonfly,
        Mosquitos,
        Reed_off,
        Hummock_up,
        Feo_idle_Stuck,
        Feo_idle,
        Feo_sneeze,
        Owl_hoot,
        unused,
        Foliage_off,
        Snake_show,
        Feo_nest_upgrade,
        Poloz_idle,
        Willy_purr,

        Water_Splash2,
        Tooth_clean,
        Secret_aura,

        RaftingPrize,
        RaftingMove,
        RaftingCollision,
        RaftingStars,
        RaftingFail,

        SnakesNewLevel,
        SnakesTarget,
        SnakesChew,
        SnakesWin,
        SnakesFail1,
        SnakesFail2,
        SnakesTap,
        Willy_hi,
        Feo_hi,
        Feo_hi_Stuck,
        Poloz_hi,
        Poloz_pain,
    }
}
