/// <summary>
/// Clip numbers of SoundController's clips (each clip plays on the channel with its number).
/// Clips 1 (selection click), 8 (unlock, tutorial check), 9 (record) and 12 (wheel stop) are
/// played by number.
/// </summary>
public enum ESounds
{
    BlockHit = 3,
    BlockMove = 4,
    BlockFall = 5,
    BlocksConnect = 6,
    BlocksMerge = 7,
    GameOver = 10,
    Crystall = 11
}
