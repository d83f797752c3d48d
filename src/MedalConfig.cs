/// <summary>
/// A statue (medal): it rises a level for every <c>stars</c> stars won, up to MedalConfig.MAX_LEVEL.
/// </summary>
public class MedalInfo
{
	public string name;
	public int stars;
	// {0}: stars reached at the level, {1}: max energy it adds (statue 7, see UserModel.getMaxEnergy).
	public string des;
}

public class MedalConfig
{
	public const int MAX_LEVEL = 3;
	private static MedalInfo[] medals = {
		new MedalInfo { name = "Sun", stars = 5, des = "Woken by {0} stars." },
		new MedalInfo { name = "Moon", stars = 10, des = "Woken by {0} stars." },
		new MedalInfo { name = "Star", stars = 15, des = "Woken by {0} stars." },
		new MedalInfo { name = "Wind", stars = 20, des = "Woken by {0} stars." },
		new MedalInfo { name = "Rain", stars = 25, des = "Woken by {0} stars." },
		new MedalInfo { name = "Snow", stars = 30, des = "Woken by {0} stars." },
		new MedalInfo { name = "Life", stars = 35, des = "Woken by {0} stars: max energy +{1}." },
	};

	/// <summary>
	/// Statues are numbered from 1.
	/// </summary>
	public static MedalInfo getMedal(int index)
	{
		return medals[index - 1];
	}

	public static string getMedalDes(int index, int level)
	{
		return string.Format(getMedal(index).des, level * getMedal(index).stars, level * 5);
	}
}
