/// <summary>
/// One achievement: the number the game keeps, the name it is looked up by and the platform's id.
/// </summary>
public class Achievment {
	public int id { get; private set; }
	public string name { get; private set; }
	public string socialId { get; private set; }

	public Achievment(int id, string name, string socialId) {
		this.id = id;
		this.name = name;
		this.socialId = socialId;
	}
}

/// <summary>
/// How the last mob of a level was finished.
/// </summary>
public enum LastType { Punch, Kick, Keke }
