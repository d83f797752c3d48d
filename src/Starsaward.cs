/// <summary>
/// One star-award row linking an id and level to an item, its amount and a star count.
/// </summary>
public class Starsaward
{
	public int id;
	public int level;
	public int itemID;
	public int num;
	public int stars;

	public Starsaward(int _id,int _level,int _itemID,int _num,int _stars)
	{
		id = _id;
		level = _level;
		itemID = _itemID;
		num = _num;
		stars = _stars;
	}
}
