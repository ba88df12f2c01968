	
/// <summary>
/// Plain data holder for one achievement, as filled by ConvertAchievements.
/// </summary>
public class PPYAchievement
{
    public int id;
	public string title;
	public string description;
	public bool secret;
	public bool unlock;
}
