/// <summary>
/// A plain record of one id string and a completed flag.
/// </summary>
public class AchievementData {
	public string	id;
	public bool	completed;
}
