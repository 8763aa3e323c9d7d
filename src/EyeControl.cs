/*
 * Lets the player open an eye by holding the mouse button. Each physics step raises or lowers the
 * object's Y scale, the backdrop fades as the eye opens, and the skip button works only while the
 * eye is open enough. Skip or stop raises its event, locks input and closes the eye with a
 * one-second tween that ends by raising eyePartFinished(0).
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class EyeControl : MonoBehaviour {

    public Button skipBtn;
    public GameObject blurWhite;
    private bool stable = false;
    private bool btnClicked = false;
    public Sprite[] timeSprites;
    public SpriteRenderer timeImage;
    private bool interactable = true;
    public bool needCloseToZero;

    public event Action<int> eyePartFinished;

    public float scaleYMax = 0.95f;
	public float scaleYMin = 0.01f;
	public float interval = 0.01f;
    public event Action eyeSkipClicked;
    public event Action eyeStopClicked;

    // Use this for initialization
    void Awake() {
    }

    /// <summary>
    /// Resets the flags so a reused eye can open again, and shows timeSprites[tag].
    /// </summary>
    public void Init(int tag) {
        this.btnClicked = false;
        this.interactable = true;
        this.stable = false;
        var col = blurWhite.GetComponent<SpriteRenderer>().color;
        blurWhite.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, 255);
        this.timeImage.sprite = timeSprites[tag];
    }

    // Use this for initialization
    void Start () {
		transform.localScale = new Vector3(transform.localScale.x, this.scaleYMin, transform.localScale.z);
	}

	// 眨眼动态
	void FixedUpdate() {
        var s = 1;
        // Holding opens the eye by interval per step and releasing closes it twice as fast; once
        // the target reaches scaleYMax, stable locks it open (from 0.01 with interval 0.01, that
        // takes about 94 held steps).
        if (!stable && interactable) {
            // 1.鼠标长按后，较快上移
            if (Input.GetMouseButton(0)) {
                // 向上
                s = 1;
            } else { // 2.鼠标松开后，较快关闭
                 // 向下
                s = -2;
            }
            // 3.向上移动到阈值时，不动
            var aimScale = transform.localScale.y + interval * s;
            if (aimScale >= scaleYMax) {
                stable = true;
            }
            aimScale = Mathf.Clamp(aimScale, scaleYMin, scaleYMax);
            transform.localScale = new Vector3(transform.localScale.x, aimScale, transform.localScale.z);
        }
        // 4.根据高度修改底图透明度
        var c = blurWhite.GetComponent<SpriteRenderer>().color;
        // The backdrop alpha is 1 minus the Y scale, so it is nearly opaque while the eye is
        // closed and nearly clear when it is open.
        blurWhite.GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, 1 * (1 - transform.localScale.y)); ;
        CheckIfButtonCanClick();
	}

	// Update is called once per frame
	void Update() {

	}

    public void CheckIfButtonCanClick() {
        if (btnClicked) {
            skipBtn.interactable = false;
            return;
        }
        // The button is enabled above a Y scale of 0.23 and disabled for good after either button
        // is clicked.
        if (transform.localScale.y > 0.23) { // 眨眼时判断，最好通过坐标，而不是scale
            skipBtn.interactable = true;
        } else {
            skipBtn.interactable = false;
        }
    }

    public void SkipClicked() {
        btnClicked = true;
        interactable = false;
        eyeSkipClicked();
        CloseEye();
    }

    public void StopClicked() {
        btnClicked = true;
        interactable = false;
        eyeStopClicked();
        CloseEye();        
    }

    public void CloseEye() {
        var aimScale = this.needCloseToZero ? 0 : this.scaleYMin;
        var seq = DOTween.Sequence();
        seq.Append(transform.DOScaleY(aimScale, 1))
        .AppendCallback(() => {
            eyePartFinished(0);
        });
    }
}
