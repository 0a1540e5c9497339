/// <summary>
/// Plain data holder for one leaderboard entry: leaderboard and player ids, rank, score value and
/// their formatted texts, display name, avatar addresses and write timestamp.
/// </summary>
public class GPGScore
{
    public string       leaderboardId;
    public double       rank;
    public double       writeTimestamp;
    public string 		avatarUrl;
    public string 		avatarUrlHiRes;
    public string 		formattedRank;
    public long         value;
    public string       playerId;
    public string 		formattedScore;
    public string       displayName;
}
