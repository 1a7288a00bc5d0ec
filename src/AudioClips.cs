/*
 * Exposes each sound effect as a named static field that holds the clip reference the AudioManager
 * singleton returns for a fixed index. Static initializers fill all the fields, so every lookup
 * happens together when the runtime first initializes the class. Each index must keep matching the
 * position of the intended clip in the manager's list. Other code can then refer to a sound by
 * field name rather than by a bare number.
 */
using UnityEngine;
using Core.Audio;
using Core.Utils;

/// <summary>
/// The class has no static constructor, so C# lets the runtime run these initializers at any point
/// before the first static field is read, possibly earlier. The AudioManager instance must already
/// be usable by then, which ties this class to audio start-up order.
/// </summary>
public class AudioClips
{
    /// <summary>
    /// Indices run from 0 through 54 in declaration order with no gaps. Inserting or removing a
    /// clip in the manager's list shifts the meaning of every later field unless these numbers are
    /// changed to match.
    /// </summary>
    public static AudioClipReference WarpOut = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(0);
    public static AudioClipReference BonusCombo = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(1);
    public static AudioClipReference BonusMultiLine = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(2);
    public static AudioClipReference ButtonNegative = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(3);
    public static AudioClipReference ButtonPositive = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(4);
    public static AudioClipReference ChallengeStartWithWoosh = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(5);
    public static AudioClipReference ContinueBombBomb = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(6);
    public static AudioClipReference ContinueBombFuseLoopV01 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(7);
    public static AudioClipReference ContinueBombFuseLoopV02 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(8);
    public static AudioClipReference DicePickedUp = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(9);
    public static AudioClipReference DicePlacedFail = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(10);
    /// <summary>
    /// The four TenMadePhase3 variants sit at consecutive indices 19 to 22, so they only stay
    /// correct while the manager keeps them together in that order.
    /// </summary>
    public static AudioClipReference DicePlacedSuccessful = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(11);
    public static AudioClipReference DiceSkinEquipped = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(12);
    public static AudioClipReference GameOver = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(13);
    public static AudioClipReference GameStart = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(14);
    public static AudioClipReference NewHighScore = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(15);
    /// <summary>
    /// The five TenMadePhase5 variants likewise take indices 24 to 28, directly after the single
    /// TenMadePhase4 clip at 23.
    /// </summary>
    public static AudioClipReference PurchaseComplete = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(16);
    public static AudioClipReference TenMadePhase1 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(17);
    public static AudioClipReference TenMadePhase2 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(18);
    public static AudioClipReference TenMadePhase3_1 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(19);
    public static AudioClipReference TenMadePhase3_2 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(20);
    public static AudioClipReference TenMadePhase3_3 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(21);
    public static AudioClipReference TenMadePhase3_4 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(22);
    public static AudioClipReference TenMadePhase4 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(23);
    public static AudioClipReference TenMadePhase5_1 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(24);
    public static AudioClipReference TenMadePhase5_2 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(25);
    public static AudioClipReference TenMadePhase5_3 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(26);
    public static AudioClipReference TenMadePhase5_4 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(27);
    public static AudioClipReference TenMadePhase5_5 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(28);
    public static AudioClipReference UndoMove = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(29);
    public static AudioClipReference YouWin = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(30);
    public static AudioClipReference FlagUp = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(31);
    public static AudioClipReference LevelUnlocked = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(32);
    /// <summary>
    /// StarAwarded1 to StarAwarded3 map to indices 33 to 35, so StarAwarded n sits at index 32 + n.
    /// </summary>
    public static AudioClipReference StarAwarded1 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(33);
    public static AudioClipReference StarAwarded2 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(34);
    public static AudioClipReference StarAwarded3 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(35);
    public static AudioClipReference SpecialReRoll = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(36);
    public static AudioClipReference SpecialShifter = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(37);
    public static AudioClipReference SpecialBurner = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(38);
    public static AudioClipReference LifeLost = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(39);
    public static AudioClipReference CentreBombDrop = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(40);
    public static AudioClipReference CentreBombExplode = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(41);
    public static AudioClipReference CoinReceived = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(42);
    public static AudioClipReference LastChanceTick = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(43);
    public static AudioClipReference LastChanceFail = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(44);
    /// <summary>
    /// The DailyBonus clips fill the block from 45 to 52. DailyBonusTotUp1 and DailyBonusTotUp2 are
    /// adjacent at 46 and 47.
    /// </summary>
    public static AudioClipReference DailyBonusDiceSpin = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(45);
    public static AudioClipReference DailyBonusTotUp1 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(46);
    public static AudioClipReference DailyBonusTotUp2 = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(47);
    public static AudioClipReference DailyBonusHighlightToday = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(48);
    public static AudioClipReference DailyBonusCollectBonus = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(49);
    public static AudioClipReference DailyBonusStartSpin = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(50);
    public static AudioClipReference DailyBonusAddToTotal = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(51);
    public static AudioClipReference DailyBonusFinalTotal = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(52);
    public static AudioClipReference Shuffle = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(53);
    /// <summary>
    /// This is the highest index used, 54, so the manager's list needs at least 55 entries for
    /// every field to get a clip of its own.
    /// </summary>
    public static AudioClipReference PressedRotate = MonoSingleton<AudioManager>.Instance.GetClipAtIndex(54);
}
