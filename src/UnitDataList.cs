//ユニットリストの1件
public class UnitDataList
{
	public int ID;
	public int Atk;
	public int Mgk;
	public int Hp;
	public int Def;
	public int Spe;
	public int CriPer;
	public int Hit;
	public int Level;
	public int Kind;

	/// <summary>
	/// The ten values are taken by position, so a caller that swaps two of the int arguments still
	/// compiles but fills the wrong fields.
	/// </summary>
	public UnitDataList (int _ID, int _Atk, int _Mgk, int _Hp, int _Def, int _Spe, int _CriPer, int _Hit, int _Level, int _Kind)
	{
		ID = _ID;
		Atk = _Atk;
		Mgk = _Mgk;
		Hp = _Hp;
		Def = _Def;
		Spe = _Spe;
		CriPer = _CriPer;
		Hit = _Hit;
		Level = _Level;
		Kind = _Kind;
	}
}
