/*
 * Keeps player progress in PlayerPrefs keys and rebuilds in-memory lists from them.
 * GameDataInstance seeds the starting keys, and SetAdventureMenber and GetStartMember write and
 * read the party as one colon-separated string. GetUnitData fills the shared unitDataList through
 * GetUnitStatsu, which hands level and equipment scaling to GetUnitParam. GetItemData fills the
 * shared haveItemDataList from the ItemData tables and the per-item "HaveItem" counts. Both static
 * lists are cleared and refilled on each call, so CheckUnitIDIndex only sees the units from the
 * latest GetUnitData call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GetState : MonoBehaviour
{


	public static void GameDataInstance ()
	{   
		//ユニットレベルの初期化(UnitData.csを参照)
		PlayerPrefs.SetInt ("unitLevel0", 1);
		PlayerPrefs.SetInt ("unitLevel20", 1);

		//ユニット装備品の初期化
		PlayerPrefs.SetInt ("UnitItem0_0",UnitData.UnitDatas[0,13]);
		PlayerPrefs.SetInt ("UnitItem0_1",UnitData.UnitDatas[0,14]);
		
		PlayerPrefs.SetInt ("UnitItem20_0",UnitData.UnitDatas[20,13]);
		PlayerPrefs.SetInt ("UnitItem20_1",UnitData.UnitDatas[20,14]);

		//マッチパーティメンバーの初期化 -1は未所持、キャラ0が主人公
		PlayerPrefs.SetString ("MissionMember", "0:-1:-1:-1:-1:-1:-1:-1");

		//パーティの最大人数
		PlayerPrefs.SetInt("MaxAttackMenber",10);
		PlayerPrefs.SetInt("OpenDansion",0);

		//ステージクリア状況を表す、-1=未、0=クリア済、1=ボス撃破済
		PlayerPrefs.SetInt("ClearDansion0",-1);

		PlayerPrefs.SetInt("PlayerUnitID",GlobalParam.playerBossUnitID);

		//ゲームデータ生成フラグ　1=生成
		PlayerPrefs.SetInt ("GameDataInstance", 1);

		//放置ゲーゴールド取得時間
		string getGoldDate = PlayerPrefs.GetString ("GetGoldTime", DateTime.Now.ToString ());
		// DateTime.Parse reads back text written by DateTime.ToString, so both rely on the same
		// current-culture format.
		DateTime dt = DateTime.Parse (getGoldDate); //今日の日付
		// If an earlier "GetGoldTime" exists it is shifted back again, e.g. a stored 12:00 becomes
		// 10:00; without one, the current time minus two hours is stored.
		DateTime twoHoursAgo = dt.AddHours (-2);
		PlayerPrefs.SetString ("GetGoldTime", twoHoursAgo.ToString ());

		// Gets the unshifted time dt, not the two-hours-earlier value.
		PlayerPrefs.SetString ("AdButtonTime", dt.ToString ());

		//マップの初期パラメーター（ステージ1）
		PlayerPrefs.SetFloat("MapPosX",10f);
		PlayerPrefs.SetFloat("MapPosY",-2f);

		//オープニング始まりのイベント終了フラグ
		PlayerPrefs.SetInt("OpningEvenEndFlg",1);

		// Flushes all keys set above to storage in one step.
		PlayerPrefs.Save ();
	}

	//アドベンチャーパーティの編成を保存
	public static void SetAdventureMenber (int[] unitId)
	{
		string setUnitId = string.Empty;
		for (int i = 0; i < unitId.Length; i++) {
			// Every ID gets a trailing ':', so {0,3,-1} becomes "0:3:-1:"; GetStartMember reads
			// the empty last element as -1.
			setUnitId += unitId [i] + ":";
		}
		PlayerPrefs.SetString ("MissionMember", setUnitId);
	}

	/// <summary>
	/// Linear search over unitDataList that returns the first matching position, or -1 when the ID
	/// is absent.
	/// </summary>
	public static int CheckUnitIDIndex(int ID){
		int index = -1;
		for(int i = 0;i < unitDataList.Count;i++){
			if(unitDataList[i].ID == ID){
				index = i;
				break;
			}
		}
		return index;
	}

	public static void GetPlayerStatsu ()
	{
		//所持ゴールド数取得
		if (PlayerPrefs.HasKey ("HaveGold")) {
			GlobalParam.haveGold = PlayerPrefs.GetInt ("HaveGold");
		}
	}

	//アドベンチャーパーティ編成データ取得
	public static int[] GetStartMember (int menbarNum)
	{
		int [] startMember = new int[menbarNum];
		string  getUnitId = PlayerPrefs.GetString ("MissionMember");
		// Split must yield at least menbarNum elements, or the loop below indexes past the array;
		// the seeded string has eight.
		string [] element = getUnitId.Split (':');
		
		for (int i = 0; i < startMember.Length; i++) {
			// An empty element, such as the one after a trailing ':', becomes -1 (no unit).
			if (element [i] != string.Empty) {
				startMember [i] = Convert.ToInt32 (element [i]);
				
			} else {
				startMember [i] = -1;
			}
		}
		return startMember;
	}

	//所持アイテム数の加算
	public static void SetItemData (int itemID, int addNum)
	{
		// A missing key reads as 0, so the first call stores addNum; a negative addNum lowers the
		// count, with no floor.
		int haveNum = PlayerPrefs.GetInt ("HaveItem" + itemID) + addNum;
		PlayerPrefs.SetInt ("HaveItem" + itemID, haveNum);
	}
	
	public static List<ItemDataList> haveItemDataList = new List<ItemDataList> ();

	//アイテムデータ取得　
	public static void GetItemData (int type, bool allKindFlg, int unitID)
	{
		haveItemDataList.Clear ();

		for (int i = 0; i < ItemData.ItemDatas.GetLength (0); i++) {
			// A type of -1 accepts every item type.
			if (ItemData.ItemDatas [i, 2] == type || type == -1) {
				bool getJobType = false;
				//typeが武器だけど、特定のジョブしか装備できないものを除外する
				if (unitID != -1) {
					for (int j = 0; j < UnitData.JobQuiteData.GetLength (1); j++) {
						// Scans the job row chosen by unit column 15 until it meets the item's
						// column 3 value, which admits the item, or a -1, which ends the row.
						if (UnitData.JobQuiteData [UnitData.UnitDatas [unitID, 15], j] == ItemData.ItemDatas [i, 3]) {
							getJobType = true;
							break;
						} else if (UnitData.JobQuiteData [UnitData.UnitDatas [unitID, 15], j] == -1) {

							break;
						}
					}
				}
				if (getJobType || allKindFlg) {
					//所持していたらリストにアイテムを追加
					if (PlayerPrefs.GetInt ("HaveItem" + i) > 0) {
						int koukaNum = GetKoukaNum (i);
						// The list index i is the item ID, and the stored count is passed along
						// with it.
						haveItemDataList.Add (new ItemDataList (i, ItemData.ItemDatas [i, 2], koukaNum, ItemData.ItemDatas [i, 3], PlayerPrefs.GetInt ("HaveItem" + i)));
					}
				}
				
			}
		}
		
		haveItemDataList.Sort(ItemDataList.CompareKoukaNumDesc);
		
	}
	//アイテム効果量トータルを返す
	static int GetKoukaNum (int itemID)
	{
		// Sums columns 5 to 7 as they stand, e.g. 10 + 0 + 5 = 15.
		return ItemData.ItemDatas [itemID, 5] + ItemData.ItemDatas [itemID, 6] + ItemData.ItemDatas [itemID, 7];
	}

	//ユニットがセットしているアイテムを配列で返す
	public static int[] GetUnitQuietItem (int unitID)
	{
		int[] itemData = new int[]{-1,-1};
		for (int i = 0; i < itemData.Length; i++) {
		 	// An unset key reads as 0, so an empty slot returns item 0 unless -1 was stored, as
		 	// GameDataInstance stores for units 0 and 20.
		 	int _itemID  = PlayerPrefs.GetInt ("UnitItem" + unitID+ "_"+ i);
			if(_itemID!=-1){
				itemData[i] = _itemID;
			}
		}
		return itemData;
	}
		
	public static List<UnitDataList> unitDataList = new List<UnitDataList> ();

	//ユニットリストの取得　listNum 0=パーティメンバー　2=全所持ユニット　それ以外=パーティ外の所持ユニット
	public static void GetUnitData (int type, int listNum)
	{

		unitDataList.Clear ();

		// With listNum 2 this all-zero array stays unread, because the exclusion check below is
		// skipped.
		int[] member = new int[GlobalParam.playerPartyNum]; 
		if (listNum != 2) 
		{
			member = GetStartMember (GlobalParam.playerPartyNum);
		}
		
		//パーティメンバー
		if (listNum == 0) {
					
			//メインであるプレイヤーユニットを配列にいれる
			// The main unit is always listed first and is not counted among the party slots.
			int[] getUnitPeram = GetUnitStatsu(true, GlobalParam.playerBossUnitID);
			// The boss unit is added ahead of the party slots and is not taken from member.
			unitDataList.Add(new UnitDataList(GlobalParam.playerBossUnitID,getUnitPeram[0],getUnitPeram[1],getUnitPeram[2],getUnitPeram[3],getUnitPeram[4],getUnitPeram[5],getUnitPeram[6],PlayerPrefs.GetInt("unitLevel" + GlobalParam.playerBossUnitID),UnitData.UnitDatas[GlobalParam.playerBossUnitID,16]));
			
			for (int i = 0; i < member.GetLength (0); i++) {
				//パーティに登録されたユニットがいる場合はリストに追加
				if (member [i] != -1) {
					getUnitPeram = GetUnitStatsu (true, member[i]);
					unitDataList.Add (new UnitDataList (member [i], getUnitPeram [0], getUnitPeram [1], getUnitPeram [2], getUnitPeram [3], getUnitPeram [4], getUnitPeram [5], getUnitPeram [6], PlayerPrefs.GetInt ("unitLevel" + member [i]),UnitData.UnitDatas[member [i],16]));
				}
			}
		}else {
			for (int i = 0; i < UnitData.UnitDatas.GetLength (0); i++) {
			//ユニット所持フラグのセットしてあるユニットに対し行う。　
				if(PlayerPrefs.HasKey ("unitLevel" + i)){
					//ユニットタイプが一致すれば　if文で指定タイプのみ、-1の場合はすべて。
					if (type == UnitData.UnitDatas [i, 14] || type == -1) {
						//編成に使われているユニットは参照外す
						bool use = false;
						if(listNum!= 2){
							for (int j = 0; j < member.Length; j++) {
								// The boss check sits inside the member loop, so it applies only
								// when member has at least one entry.
								if (member [j] == i || GlobalParam.playerBossUnitID == i) {
									use = true;
									break;
								}
							}							
						}

						if (!use ) {//編成に使われていないユニットを追加
							int[] getUnitPeram = GetUnitStatsu (true, i);
							unitDataList.Add (new UnitDataList (i, getUnitPeram [0], getUnitPeram [1], getUnitPeram [2], getUnitPeram [3], getUnitPeram [4], getUnitPeram [5], getUnitPeram [6], PlayerPrefs.GetInt ("unitLevel" + i),UnitData.UnitDatas[i,16]));
						}
					}
				}
			}		
		}
	}

	//ゴールド増加処理
	public static void GetGoldPlus ()
	{

	}
	//ユニットステータスを返す　アイテムパラメータ加算のbool
	public static int[] GetUnitStatsu (bool itemParamAddFlg, int unitID)
	{
		// Index 6 comes straight from unit column 9, index 10 is fixed at 7, and index 11 repeats
		// HP.
		int[] getDate = new int [13];
		int getLevel = PlayerPrefs.GetInt ("unitLevel" + unitID);
		
		// changeItemFlg is false, so the stored equipment is used unchanged.
		int[] getParam = GetUnitParam (false, -1, -1, getLevel, itemParamAddFlg, unitID);
		int rarity = 7;
	 
		getDate [0] = getParam [0];//Atk
		getDate [1] = getParam [1];//Mgk
		getDate [2] = getParam [2];//Hp
		getDate [3] = getParam [3];//Def
		getDate [4] = getParam [4];//Spe
		getDate [5] = getParam [5];//CriPer
		getDate [6] = UnitData.UnitDatas [unitID, 9];
		getDate [7] = getParam [6];//HitePer
		getDate [8] = 0;
		getDate [9] = 0;//取得経験値
		getDate [10] = rarity;
		getDate [11] = getParam [2];//Hp
		getDate [12] = 0;//取得ゴールド

		return getDate;
	}
	//指定ユニット　１　レベル　２　アイテムパラメータ増加の有無　３　ユニットのIDよりパラメータを返す
	public static int[] GetUnitParam (bool changeItemFlg, int itemPos, int _itemID, int level, bool itemParamAddFlg, int unitID)
	{
		int[] getParam = new int[8];
		//レベルアップに伴う上昇率
		float levelUpRate = 0.035f;
		
		int[] lvUpParam = new int[8];
		// A base of 100 at level 10 gives 100 + (int)(100 × 10 × 0.035) = 135; the float product
		// is truncated.
		lvUpParam [0] = UnitData.UnitDatas [unitID, 1] + (int)(UnitData.UnitDatas [unitID, 1] * level * levelUpRate);//Atk
		lvUpParam [1] = UnitData.UnitDatas [unitID, 2] + (int)(UnitData.UnitDatas [unitID, 2] * level * levelUpRate);//Mgk
		lvUpParam [2] = UnitData.UnitDatas [unitID, 3] + (int)(UnitData.UnitDatas [unitID, 3] * level * levelUpRate);//HP
		lvUpParam [3] = UnitData.UnitDatas [unitID, 5];//Def
		lvUpParam [4] = UnitData.UnitDatas [unitID, 4];//Spd
		lvUpParam [5] = UnitData.UnitDatas [unitID, 11];//Critical
		lvUpParam [6] = UnitData.UnitDatas [unitID, 6];//命中率
		lvUpParam [7] = UnitData.UnitDatas [unitID, 10];//汎用

		//アイテム加算処理  変更内容をアイテムリストへ反映するか
		int[] itemID = new int[2];
		int[] itemPar = new int[5];

		if (itemParamAddFlg) {
			for (int i = 0; i < itemID.Length; i++) {
				itemID [i] = PlayerPrefs.GetInt ("UnitItem" + unitID + "_" + i);

				//指定ポジションのアイテムを変更する場合は、itemIDの上書き
				if (changeItemFlg && i == itemPos) { 
					itemID [i] = _itemID;
				}
				//装備していた場合Toatalにアイテムのパラメーター加算
				if (itemID [i] != -1) {
					//Atk、Mgk、Hp
					int paramPosCount = 0;
					// Columns 5, 6 and 7 add into itemPar 0, 1 and 2; a -1 column is skipped, but
					// paramPosCount still advances so the slots stay aligned.
					for (int j = 5; j < 8; j++) {
						if (ItemData.ItemDatas [itemID [i], j] != -1) {
							itemPar [paramPosCount] += ItemData.ItemDatas [itemID [i], j]; //%上昇
						}
						paramPosCount++;
					}
					//アクションタイプの変更
					if (ItemData.ItemDatas [itemID [i], 8] != -1) {
						// Column 8 picks the effect and column 9 gives its amount; each item
						// changes lvUpParam in place, so two 10% speed items turn 100 into 90 and
						// then 81.
						switch (ItemData.ItemDatas [itemID [i], 8]) {
						case 0://スピード％変更
							lvUpParam [4] -= (int)(lvUpParam [4] * ItemData.ItemDatas [itemID [i], 9] / 100f);
							break;
						case 1://デフ％増
							lvUpParam [3] += (int)(lvUpParam [3] * ItemData.ItemDatas [itemID [i], 9] / 100f);
							break;
						case 2://ヒット数増
							lvUpParam [7] += ItemData.ItemDatas [itemID [i], 9];
							break;
						case 3://クリティ％低減
							lvUpParam [5] -= (int)(lvUpParam [5] * ItemData.ItemDatas [itemID [i], 9] / 100f);
							break;
						case 4://命中率を％で低減
							lvUpParam [6] -= (int)(lvUpParam [6] * ItemData.ItemDatas [itemID [i], 9] / 100f);
							break;
						}
					}
				}			
			}
		}
		//最終算出
		for (int i = 0; i < getParam.Length; i++) {
			if (i < 3) {
				// Only Atk, Mgk and HP take the summed item percentage, using integer division,
				// e.g. 135 + 135 × 20 / 100 = 162.
				getParam [i] = lvUpParam [i] + lvUpParam [i] * itemPar [i] / 100;
			} else {
				getParam [i] = lvUpParam [i];
			}
		}
		return getParam;
	}

	//アイテムの装備リストの変更
	public static void SetUnitQuietItem (int itemID, int quiteNum, int unitID)
	{
		//ユニットのセットするアイテムIDを変更
		PlayerPrefs.SetInt ("UnitItem" + unitID + "_" + quiteNum, itemID);
		//装備するアイテムの所持数減らす
		int haveNum = PlayerPrefs.GetInt ("HaveItem" + itemID) - 1;
		PlayerPrefs.SetInt ("HaveItem" + itemID, haveNum); 
		
	}
}
