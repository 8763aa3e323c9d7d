/*
 * Builds a list of twenty store rows once and reacts to clicks on them. GenerateItem and ResetItem
 * give each row its number, icon, title, index and random rating, stack it under the previous row
 * and update the content height. After the last row the content is shifted by how far it overflows
 * the view. Only a click on the row with index 0 sends FIRST_ITEM_CLICKED; any other row plays the
 * error clip.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

public class AppStoreScan2 : MonoBehaviour
{

	private const int MAX_ITEM_COUNT = 20;

	public GameObject scrollView;

	public GameObject scrollContent;

	public GameObject storeAppItemPrefab;

	public GameObject scrollContentTopAnchor;

	public Sprite[] iconSprits;

	public Sprite[] rateStarSprites;

	public Sprite iconRoyal;

	public AudioClip errorClip;

	private GameObject[] items = new GameObject[MAX_ITEM_COUNT];

	private GameObject lastItem;

	private int appIndex;

	public bool needFirstOneRoyal;



	// Use this for initialization
	void Start()
	{
		InitScrollItems();

	}



	// Update is called once per frame
	void Update()
	{

	}


	private void InitScrollItems()
	{
		for (int i = 0; i < MAX_ITEM_COUNT; i++)
		{

			GameObject item = GenerateItem();
			items[i] = item;

			// The content height is final only after the last row. For example, a content height
			// of 2000 in a 600-tall view sets the content's y to 1400.
			if (i == MAX_ITEM_COUNT - 1)
			{
				float offset = MiscUtil.GetRectTransform(scrollContent).sizeDelta.y - MiscUtil.GetRectTransform(scrollView).sizeDelta.y;

				Vector3 pos = scrollContent.transform.localPosition;
				pos.y = offset;
				scrollContent.transform.localPosition = pos;
			}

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

		// The royal icon and its title apply only to the row at appIndex 0.
		if (needFirstOneRoyal && appIndex == 0)
		{
			info.iconImage.sprite = iconRoyal;
			info.titleText.text = LocalizeManger.GetString("CHPATER_4_2_ROYAL_TITLE_NO_BK");
		}
		else
		{
			info.iconImage.sprite = iconSprits[appIndex % iconSprits.Length];
			info.titleText.text = LocalizeManger.GetString("CHPATER_4_2_BOARD_GAME_" + (appIndex % 5 + 1));
		}


		// Stored on the row so ItemClicked can tell which row was pressed. It is zero-based
		// creation order.
		info.index = appIndex;

		info.rateCountText.text = UnityEngine.Random.Range(199, 1432).ToString();

		int rateIndex = UnityEngine.Random.Range(0, rateStarSprites.Length);

		info.rateStartImage.sprite = rateStarSprites[rateIndex];


		if (lastItem)
		{
			PositionYAdjustWithAbove.Calc(MiscUtil.GetRectTransform(lastItem), MiscUtil.GetRectTransform(item), 2);
		}

		lastItem = item;

		SetScrollContentHeight.Calc(scrollContent, MiscUtil.GetRectTransform(lastItem), 0);

		appIndex++;

	}

	/// <summary>
	/// Index 0 is the first row created, which is the royal one when needFirstOneRoyal is set.
	/// </summary>
	public void ItemClicked(StoreAppItem item)
	{
		if (item.index == 0)
		{
			MiscUtil.SendFSMEvent(gameObject, "FIRST_ITEM_CLICKED");
		}
		else
		{
			AudioManager.instance.PlayEFX(errorClip);
		}
	}
}
