/// <summary>
/// Marked Serializable so its one field, star_point, can be written and read.
/// </summary>
[System.Serializable]
public class UserData {
	public int	star_point;
}
