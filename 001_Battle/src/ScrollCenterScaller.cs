/*
 * Scales and shifts this UI element as ScreenRect moves. Each frame the distance is the gap
 * between this element's start y less DefaultPos.y and ScreenRect's negated local y. Within range
 * the scale blends from maxSize at distance 0 down to minSize at range; the y position follows one
 * of three bands by distance, with direction chosen by which side of ScreenRect the element
 * started on.
 */
using UnityEngine;

/// <summary>
/// 中央に合わせてサイズを拡大縮小する処理
/// スクロールオブジェクトなどに追加
/// </summary>
//チュートリアル2の時はガチャスクロールの初期物に追加
//それ以降はGachaMenu / Top / 各ユニット・武器ガチャ　子オブジェクトにアタッチ
public class ScrollCenterScaller : MonoBehaviour
{
	#region SerializeField

	/// <summary>
	/// 基点がある場所
	/// </summary>
	[Tooltip("スクリーンオブジェクト")]
	public RectTransform ScreenRect;

	/// <summary>
	/// 中央までの距離(range / (n) )
	/// </summary>
	[Tooltip("1つずつの距離")]
	public float range;

	/// <summary>
	/// スクロールに追従するバナーのデフォルト位置
	/// </summary>
	[Tooltip("バナーのデフォルト位置")]
	public Vector2 DefaultPos;


	/// <summary>
	/// いわゆるsmallです
	/// 今回はsmallがバナー同士の大きさで使われているので
	/// やめました
	/// </summary>
	[Tooltip("サイズの最小値")]
	public float minSize = 0.9f;


	/// <summary>
	/// DefaultSize
	/// </summary>
	[Tooltip("サイズの最大値")]
	public float maxSize = 1;

	#endregion

	/// <summary>
	/// 基点との距離。
	/// </summary>
	public float distance { get; private set; }

	#region プライベート変数

	private RectTransform m_rectTrasnform;
	private Vector3       m_startPosition;

	#endregion


	/// <summary>
	/// 処理开始前に一度渡す情報を計算し
	/// Start/Update時にサイズと位置を決定する。
	/// </summary>
	void Start()
	{
		m_rectTrasnform = this.GetComponent<RectTransform>();
		m_startPosition = transform.localPosition;
		Vector3 myPos = new Vector3(0f, m_startPosition.y - DefaultPos.y, 0f);
		Vector3 screenPos = new Vector3(0f, ScreenRect.localPosition.y, 0f);
		// Equals |start.y - DefaultPos.y + ScreenRect.y|; start 100, DefaultPos.y 0 and
		// ScreenRect.y -100 give 0.
		distance = Vector3.Distance(myPos, -screenPos);
	}


	void Update()
	{
		// Updates are skipped while ScreenRect is null.
		if (ScreenRect != null)
		{
			Vector3 myPos = new Vector3(0f, m_startPosition.y - DefaultPos.y, 0f);
			Vector3 screenPos = new Vector3(0f, ScreenRect.localPosition.y, 0f);
			distance = Vector3.Distance(myPos, -screenPos);
			calcScale(distance);
			calcPosition(distance);
		}
	}



	/// <summary>
	/// スケールを計算
	/// </summary>
	private void calcScale(float distance)
	{

		Vector3 scale = Vector3.one;

		if (distance > range)
		{
			scale.x = minSize;
			scale.y = minSize;
		}
		else
		{
			//残り枚数
			float hlMai = (1f - distance / range);

			float wSize = Mathf.Lerp(minSize, maxSize, hlMai);//比率

			scale.y = wSize;
			scale.x = wSize;
		}
		this.transform.localScale = scale;
	}

	/// <summary>
	/// 適切な表示位置を計算
	/// </summary>
	private void calcPosition(float distance)
	{
		// Beyond 1.6 times range, y is pinned to -ScreenRect.y plus DefaultPos.y times 0.5 or 1.5,
		// depending on side.
		if (distance > range*1.6f)
		{

			//比率
			bool uPos = (m_startPosition.y - DefaultPos.y) > -ScreenRect.localPosition.y;

			float inv = uPos ? 0.5f : 1.5f;
			float posY = -ScreenRect.transform.localPosition.y + DefaultPos.y * inv;//70

			m_rectTrasnform.localPosition = new Vector3(m_rectTrasnform.localPosition.x, posY, m_rectTrasnform.localPosition.z);

		}
		else if (distance > range)//70で配置する位置を指定
		{
			//比率
			bool uPos = (m_startPosition.y - DefaultPos.y) > -ScreenRect.localPosition.y;

			int inv = uPos ? -1 : 1;

			// Between range and 1.6 times range the offset grows as a sine up to range/1.13; range
			// 100 and distance 150 give sin(π/4) × 88.5 ≈ 62.6.
			float posY = m_startPosition.y + Mathf.Sin((distance - range) / range * Mathf.PI / 2) * (range / 1.13f) * inv;
			//27.60
			m_rectTrasnform.localPosition = new Vector3(m_rectTrasnform.localPosition.x, posY, m_rectTrasnform.localPosition.z);
		}
		else//-67.87~67.87
		{
			//比率
			bool uPos = (m_startPosition.y - DefaultPos.y) > -ScreenRect.localPosition.y;

			int inv = uPos ? 1 : -1;

			// Within range the offset is 0 at the centre and at range and peaks at half range:
			// range 100 and distance 50 give 31.25.
			float posY = m_startPosition.y + Mathf.Sin(distance / range * Mathf.PI)* (range / 3.2f) * inv;
			m_rectTrasnform.localPosition = new Vector3(m_rectTrasnform.localPosition.x, posY, m_rectTrasnform.localPosition.z);

		}

	}
}
