/// <summary>
/// Plain data holder with public fields for one player's name, id, title, avatar addresses in two
/// resolutions, experience points, last level-up timestamp and current and next levels.
/// </summary>
public class GPGPlayerInfo
{
    public string 		avatarUri;
    public string 		avatarUrl;
    public string 		avatarUriHiRes;
    public string 		avatarUrlHiRes;
    public string 		name;
    public string 		playerId;
    public string 		title;
    public long			currentExperiencePoints;
    public long 		lastLevelUpTimestamp;
    public GPGPlayerLevel currentLevel;
    public GPGPlayerLevel nextLevel;
}
