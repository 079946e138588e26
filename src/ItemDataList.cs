//所持アイテムリストの1件
public class ItemDataList
{
	public int ID;
	public int type;
	public int koukaNum;
	public int kind;
	public int haveNum;

	public ItemDataList (int _ID, int _type, int _koukaNum, int _kind, int _haveNum)
	{
		ID = _ID;
		type = _type;
		koukaNum = _koukaNum;
		kind = _kind;
		haveNum = _haveNum;
	}

	//効果量の多い順
	public static int CompareKoukaNumDesc (ItemDataList a, ItemDataList b)
	{
		// Comparing b to a puts larger effects first, so effects 2 and 9 sort as 9, 2; equal
		// effects compare as 0.
		return b.koukaNum.CompareTo (a.koukaNum);
	}
}
