/// <summary>
/// ユニットコメント情報
/// </summary>
public class UnitCommentDataModel
{
/// <summary>
/// Sixteen comment lines: four chapters, two lines each, two parts per line, so comment5 opens
/// chapter 2.
/// </summary>
public int			id;			//ID
public string		comment1;	//ユニットコメント第1章1行目1
public string		comment2;	//ユニットコメント第1章1行目2
public string		comment3;	//ユニットコメント第1章2行目1
public string		comment4;	//ユニットコメント第1章2行目2
public string		comment5;	//ユニットコメント第2章1行目1
public string		comment6;	//ユニットコメント第2章1行目2
public string		comment7;	//ユニットコメント第2章2行目1
public string		comment8;	//ユニットコメント第2章2行目2
public string		comment9;	//ユニットコメント第3章1行目1
public string		comment10;	//ユニットコメント第3章1行目2
public string		comment11;	//ユニットコメント第3章2行目1
public string		comment12;	//ユニットコメント第3章2行目2
public string		comment13;	//ユニットコメント第4章1行目1
public string		comment14;	//ユニットコメント第4章1行目2
public string		comment15;	//ユニットコメント第4章2行目1
public string		comment16;	//ユニットコメント第4章2行目2
}
