/// <summary>
/// One gift of the new-player pack: an item id (21 gold, 22 diamonds, 23 energy, else an item) and its count.
/// </summary>
public class GiftData
{
	public int type;
	public int num;

	public GiftData(int type, int num)
	{
		this.type = type;
		this.num = num;
	}
}
