//シーンをまたいで使う値
public class GlobalParam
{
	public enum STEP
	{
		TITLE
	}

	public static STEP nextStep;
	public static int storyMissonID;
	//0=日本語、1=英語
	public static int langage;
	/// <summary>
	/// Set by the Event scene per mission: mission 3 gives area 1 and mission 3, and mission 19
	/// gives area 10 and mission 39.
	/// </summary>
	public static int areaID;
	public static int MissionID;
	public static int haveGold;
	//プレイヤーのユニット
	public static int playerBossUnitID = 20;
	//パーティの枠数
	public static int playerPartyNum = 8;
}
