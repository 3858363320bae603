/// <summary>
/// Holds the message names passed to Messenger, so the senders and receivers of one event share a
/// single constant. The string values are the actual keys, and they can differ from the constant
/// names: BONUS_AREA_TRANSITION_START is "onEnterBonusArea", and BONUS_AREA_TRANSITION_END is
/// "onLeaveBonusArea" even though it is broadcast at the end of either direction. Changing a value
/// changes which listeners receive the message.
/// </summary>
public static class EventStrings
{
    public const string GAME_PAUSED = "onGamePaused";
    public const string GAME_UNPAUSED = "onGameUnpaused";
    public const string START_NEW_GAME = "onNewGameStart";
    public const string COLLECT_COIN = "onCollectCoin";

    public const string JUNK_ATE = "onJunkAte";
    public const string ADD_SCORE = "onScoreAdded";
    public const string CHARACTER_GRABBED = "onCharacterGrabbed";
    public const string CHARACTER_DROPPED = "onCharacterDropped";
    public const string ITEM_COLLECTED = "onItemCollected";
    public const string BAD_ITEM_COLLECTED = "onBadItemCollected";
    public const string GAME_OVER = "onGameOver";

    public const string POWERUP_COLLECTED = "onPowerupCollected";
    public const string POWERUP_START = "onPowerupStart";
    public const string POWERUP_END = "onPowerupEnd";

    public const string NEW_SEGMENT_LOADED = "onNewSegmentLoaded";
    public const string CHAIN_BROKEN = "onChainBroken";
    public const string CHAIN_BROKEN_INVINCIBILITY_OVER = "onChainBrokenInvincibilityOver";
    public const string ENEMY_IN_RANGE = "onEnemyInRange";

    public const string LOAD_LEVEL_STARTED = "onLoadLevelStarted";

    public const string IAD_BANNER_LOADED = "onAdBannerLoaded";

    public const string BONUS_AREA_PICKUP_ACTIVATED = "onBonusAreaPickupActivated";
    public const string BONUS_AREA_TRANSITION_START = "onEnterBonusArea";
    public const string BONUS_AREA_TRANSITION_END = "onLeaveBonusArea";
    public const string BONUS_AREA_LOADING = "onBonusAreaLoading";
    public const string BONUS_AREA_UNLOADING = "onBonusAreaUnloading";

    public const string WEARABLE_UPDATED = "onWearableUpdated";
}
