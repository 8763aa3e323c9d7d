/*
 * Scrolls a fake app-store list upward and reuses a fixed pool of rows so the list looks endless,
 * then ends the scroll on a dragon element. Start builds six rows stacked under the top anchor.
 * Each frame, while appending is enabled, the pool slot for the next index is refilled and moved
 * below the current last row once that row's bottom edge has risen past the bottom anchor.
 * appIndex and lastItem are shared by these steps and by ResetItem, which numbers, decorates and
 * places a row. BeginScrollDown starts the motion, and EndScrollDown stops reuse and places the
 * dragon; once the dragon passes the center anchor the scroll stops and DRAGON_SHOW_COMPLETE is
 * sent.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

public class AppStoreScan : MonoBehaviour
{

	/// <summary>
	/// Pool size: six rows are created once and reused in turn, so appIndex % 6 picks the row to
	/// refill.
	/// </summary>
	private const int MAX_ITEM_COUNT = 6;

	public GameObject scrollContent;

	public GameObject storeAppItemPrefab;

	public GameObject scrollContentTopAnchor;

	public GameObject scrollBottomAnchor;

	public GameObject scrollCenterAnchor;

	public GameObject dragon;

	public GameObject dragonSign;

	public Sprite signForChinese;

	public Sprite signForOthers;

	public Sprite dragon2Sprite;

	public Sprite[] iconSprits;

	public Sprite[] rateStarSprites;

	public Sprite iconRoyal;

	public AudioClip fireBallClip;

	private GameObject[] items = new GameObject[MAX_ITEM_COUNT];

	private GameObject lastItem;

	/// <summary>
	/// Count of rows filled so far. It keeps rising past the pool size and sets the shown number,
	/// icon, title and pool slot.
	/// </summary>
	private int appIndex;

	public bool needFirstOneRoyal;

	public bool needScrollDown;

	private bool needEndScrollDown;

	/// <summary>
	/// Cleared by EndScrollDown so no rows are refilled once the dragon is placed.
	/// </summary>
	private bool needCheckIfNeedAppend = true;

	// Use this for initialization
	void Start()
	{
		InitScrollItems();

		if (LocalizeManger.IsWideChineseArea())
		{
			dragonSign.GetComponent<Image>().sprite = signForChinese;
		}
		else
		{
			dragonSign.GetComponent<Image>().sprite = signForOthers;
		}
	}

	private void InitBgmFadeDt()
	{
		float totalLength = 0;

		Step step = GetComponent<Step>();

		for (int i = 0; i < step.subtitleAudioClips.Length; i++)
		{
			totalLength += step.subtitleAudioClips[i].length;

		}

		var main = MiscUtil.GetFSMByName(gameObject, "FSM");

		Fsm fsm = main.Fsm;

		FsmFloat t = fsm.GetFsmFloat("bgmFadeDt");

		t.Value = totalLength;

	}

	// Update is called once per frame
	void Update()
	{

		if (needCheckIfNeedAppend)
		{
			CheckIfNeedAppend();
		}

		if (needScrollDown)
		{
			UpdateScrollDown();
		}
	}


	private void CheckIfNeedAppend()
	{

		if (lastItem)
		{
			// The test point is 5 units above the last row's bottom edge, in world space. When it
			// is above the bottom anchor, a new row is needed below it.
			var point = lastItem.transform.TransformPoint(new Vector3(0, MiscUtil.GetRectTransform(lastItem).rect.yMin + 5, 0));

			if (point.y > scrollBottomAnchor.transform.position.y)
			{
				// After the six initial rows, appIndex is 6, so slot 0 (the first row created) is
				// reused as row 7. At most one row is refilled per frame.
				int index = appIndex % items.Length;
				GameObject item = items[index];



				ResetItem(item);
			}
		}

	}

	private void UpdateScrollDown()
	{

		var dt = Time.deltaTime;
		// Content rises 150 units per second, or 200 after EndScrollDown. Scaling by deltaTime
		// makes the speed independent of frame rate.
		var mul = 150f;

		if (needEndScrollDown)
		{
			// On the stopping frame the movement below still runs once more.
			if (dragon.transform.position.y > scrollCenterAnchor.transform.position.y)
			{
				needScrollDown = false;
				needEndScrollDown = false;

				MiscUtil.SendFSMEvent(gameObject, "DRAGON_SHOW_COMPLETE");
			}
			mul = 200;
		}


		var units = dt * mul;

		var pos = scrollContent.transform.localPosition;
		pos.y += units;
		scrollContent.transform.localPosition = pos;

	}

	private void InitScrollItems()
	{
		for (int i = 0; i < MAX_ITEM_COUNT; i++)
		{

			GameObject item = GenerateItem();
			items[i] = item;
		}
	}

	private GameObject GenerateItem()
	{
		GameObject item = Instantiate(storeAppItemPrefab);

		item.transform.parent = scrollContentTopAnchor.transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;

		ResetItem(item);
		return item;
	}

	private void ResetItem(GameObject item)
	{

		StoreAppItem info = item.GetComponent<StoreAppItem>();

		info.noText.text = string.Empty + (appIndex + 1);

		// Only the very first row gets the royal icon, and only when needFirstOneRoyal is set.
		// Later rows cycle through iconSprits.
		if (needFirstOneRoyal && appIndex == 0)
		{
			info.iconImage.sprite = iconRoyal;
		}
		else
		{
			info.iconImage.sprite = iconSprits[appIndex % iconSprits.Length];
		}

		// Titles cycle through five keys; for example, appIndex 7 uses suffix 3.
		info.titleText.text = LocalizeManger.GetString("CHPATER_4_2_BOARD_GAME_" + (appIndex % 5 + 1));

		// The integer Random.Range excludes its upper bound, so counts run from 199 to 1431.
		info.rateCountText.text = UnityEngine.Random.Range(199, 1432).ToString();

		int rateIndex = UnityEngine.Random.Range(0, rateStarSprites.Length);

		info.rateStartImage.sprite = rateStarSprites[rateIndex];


		if (lastItem)
		{
			// The first row has no lastItem and stays at the anchor origin. Later rows sit 2 units
			// below the previous one.
			PositionYAdjustWithAbove.Calc(MiscUtil.GetRectTransform(lastItem), MiscUtil.GetRectTransform(item), 2);
		}

		lastItem = item;

		SetScrollContentHeight.Calc(scrollContent, MiscUtil.GetRectTransform(lastItem), 0);

		appIndex++;

	}

	public void BeginScrollDown()
	{
		needScrollDown = true;
	}

	/// <summary>
	/// Needs lastItem, since the dragon is placed 65 units under it. The content is then extended
	/// 200 past the dragon.
	/// </summary>
	public void EndScrollDown()
	{
		needCheckIfNeedAppend = false;
		PositionYAdjustWithAbove.Calc(MiscUtil.GetRectTransform(lastItem), MiscUtil.GetRectTransform(dragon), 65f);
		SetScrollContentHeight.Calc(scrollContent, MiscUtil.GetRectTransform(dragon), 200);
		dragon.SetActive(true);
		needEndScrollDown = true;
	}
}
