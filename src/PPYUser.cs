	
/// <summary>
/// Plain data holder for one user; none of the PPY conversion methods assigns gender.
/// </summary>
public class PPYUser
{
    public int id;
	public string name;
	public int gender;
	public int isPlaying;
	public int avatar_version;
	public string avatar_url;
}
