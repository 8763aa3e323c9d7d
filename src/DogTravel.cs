/*
 * Runs a pole-visiting puzzle: each accepted pole click moves the dog to that pole and compares
 * the pole's index against a fixed expected order. A correct visit plays a pee animation, leaves a
 * mark, advances the shared index and reveals hexagon edges. The sixth correct visit plays a
 * finale that sends PlayMaker events. A wrong visit shows the pole's electric light and the
 * restart button. canClick gates input between these stages, and RestartBtnClicked puts the dog,
 * index, lines and pee marks back to their start state.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DogTravel : MonoBehaviour {
    public GameObject[] hexaLines;
    /// <summary>
    /// Pole indices in the order they must be visited; index points at the next expected entry, so
    /// the first click must hit pole 0 and the second pole 2.
    /// </summary>
    int[] rightSeq=new int[]{0,2,4,3,1,5};
    /// <summary>
    /// Number of correct visits so far, which doubles as the position in rightSeq; only
    /// GoodPeeFinished raises it and only RestartBtnClicked clears it.
    /// </summary>
    int index = 0;

    public GameObject dog;
    public GameObject dogPeeMask;
    public GameObject hexaRoot;
    public Image earth;
    public GameObject poleLayer;
    public Text peeText;

    /// <summary>
    /// Captured in Start so RestartBtnClicked can return the dog to its starting place and size.
    /// </summary>
    private Vector3 dogOriPosi;
    private Vector3 dogOriScale;
    public Sprite dogSprite1, dogSprite2, dogSprite3;
    public Sprite particleLineSprite2;

    // audio
    public AudioClip elecClip, moveClip, moveClip2, boosClip, congratClip,btnClickClip;
    public AudioClip holyClip,halfCompleteClip;

    void Start () {
        dogOriPosi = dog.transform.position;
        dogOriScale = dog.transform.localScale;

        // Zero width hides the pee graphic; the pee tweens widen it to 81 and then snap it back to
        // 0.
        MiscUtil.GetRectTransform(dogPeeMask).sizeDelta = new Vector2(0, 85);
        ResetHexaLines();

    }
	
	
	void Update () {
         
	}
    /// <summary>
    /// Flipped once per accepted click, so moveClip plays on the first, third and fifth accepted
    /// clicks only.
    /// </summary>
    bool audioSwapBool = true;


    public GameObject restartBtn;
    PoleScript lastPoleScript;

    bool canClick = true;
    bool everClicked = false;

    public void PoleClicked(PoleScript poleScript) {
        // Checked before the canClick gate, so FIRST_CLICK is sent on the very first click even if
        // that click is then ignored.
        if (!everClicked) {
            everClicked = true;
            MiscUtil.SendFSMEvent(gameObject, "FIRST_CLICK");
        }
        if (!canClick) {
            return;
        }

        // Input stays closed until GoodPeeFinished, and after the last visit for good. A bad visit
        // never reopens it, so only the restart button does.
        canClick = false;
        lastPoleScript = poleScript;
        int poleIndex=poleScript.index;
        if (rightSeq[index]==poleIndex) {
            GoodPeeOnPole(poleScript);
        } else {
            BadPeeOnPole(poleScript);
        }
        if (audioSwapBool) {
            AudioManager.instance.PlayEFX(moveClip, true);
        }
        audioSwapBool = !audioSwapBool;

    }
    /// <summary>
    /// Builds one tween sequence: a 1.3 s move, a 0.5 s mask growth with the mark scaling
    /// alongside, a 0.2 s pause, a mask reset, then GoodPeeFinished, and 0.2 s later the idle
    /// sprite returns.
    /// </summary>
    void GoodPeeOnPole(PoleScript poleScript) {

        GameObject pole = poleScript.gameObject;
        GameObject poleAnchor = poleScript.poleAnchor;

        Sequence s = DOTween.Sequence();
        AdjustDogFace(poleScript);
        float dt = 1.3f;
        dog.GetComponent<Image>().sprite = dogSprite1;
        s.Append(dog.transform.DOMove(poleAnchor.transform.position, dt));



        // jump in the air?
        if (index==0) {

            // Read after AdjustDogFace has set the facing, so the shrink keeps the flip.
            int poleSignX = dog.transform.localScale.x > 0 ? 1 : -1;
            s.Join(dog.transform.DOScale(new Vector3(0.4f*poleSignX,0.4f,1), dt));
        }

        // peeing
        s.AppendCallback(() => {
            dog.GetComponent<Image>().sprite = dogSprite2;
        });
        // Reset while the sequence is being built, so the growth always starts from zero width.
        MiscUtil.GetRectTransform(dogPeeMask).sizeDelta = new Vector2(0, 85);
        s.Append(MiscUtil.GetRectTransform(dogPeeMask).DOSizeDelta(new Vector2(81, 85), 0.5f)); 
        
        // finish peeing. show mark
        GameObject peeMark = poleScript.peeMark;
        peeMark.SetActive(true);
        // The mark is active but at zero scale, so it stays invisible until its joined tween grows
        // it together with the mask.
        peeMark.transform.localScale = Vector3.zero;
        s.Join(peeMark.transform.DOScale(Vector3.one, 0.7f));

        // next peeMask reverse to zero width
        s.AppendInterval(0.2f);
        s.AppendCallback(() => {
            MiscUtil.GetRectTransform(dogPeeMask).sizeDelta = new Vector2(0, 85);

        });

        // success logic
        s.AppendCallback(() => {
            // Runs only after the mark is drawn, so canClick reopens only once the animation is
            // over.
            GoodPeeFinished(poleScript);
        });

        s.AppendInterval(0.2f);
        s.AppendCallback(() => {
            dog.GetComponent<Image>().sprite = dogSprite1;
        });

        s.Play();

    }
    void GoodPeeFinished(PoleScript poleScript) {
        index++;
        // After the sixth correct visit index is 6, so input stays closed.
        canClick = index < rightSeq.Length;

        if (index>=2) {
            // DrawLine acts only at 2, 3, 5 and 6; at 4 it plays an empty sequence.
            DrawLine();
        }
    }

    void ResetHexaLines() {
        foreach (GameObject lineGo in hexaLines) {
            lineGo.SetActive(false);
            // Lines start collapsed at zero width; DrawLine grows them to 748.
            MiscUtil.GetRectTransform(lineGo).sizeDelta = new Vector2(0, 94);
        }
    }

    /// <summary>
    /// Reveals the six edges step by step: one after visit 2, two after visit 3, one after visit 5
    /// and the last two after visit 6.
    /// </summary>
    void DrawLine () {
        Sequence s = DOTween.Sequence();
        float lineDt=0.5f;
        if (index==2) {

            hexaLines[0].SetActive(true);
            s.Append(MiscUtil.GetRectTransform(hexaLines[0]).DOSizeDelta(new Vector2(748, 94), lineDt));
        } else if (index==3) {

   
            hexaLines[1].SetActive(true);
            hexaLines[2].SetActive(true);
            s.Append(MiscUtil.GetRectTransform(hexaLines[1]).DOSizeDelta(new Vector2(748, 94), lineDt));
            s.Append(MiscUtil.GetRectTransform(hexaLines[2]).DOSizeDelta(new Vector2(748, 94), lineDt));
            // Starts as soon as the sequence is built, not when the lines finish growing.
            AudioManager.instance.PlayEFX(halfCompleteClip,true);
        } else if (index == 5) {

            hexaLines[3].SetActive(true);
            s.Append(MiscUtil.GetRectTransform(hexaLines[3]).DOSizeDelta(new Vector2(748, 94), lineDt));
        } else if (index == 6) {

            
      
            hexaLines[4].SetActive(true);
            hexaLines[5].SetActive(true);
            s.Append(MiscUtil.GetRectTransform(hexaLines[4]).DOSizeDelta(new Vector2(748, 94), lineDt));
            s.Append(MiscUtil.GetRectTransform(hexaLines[5]).DOSizeDelta(new Vector2(748, 94), lineDt));


            s.AppendInterval(0.5f);
            s.AppendCallback(() => { // change particle to another one
                 foreach (GameObject hl in hexaLines) { 
                     // Each hexa line needs at least one child holding the Image whose sprite is
                     // swapped.
                     GameObject lineChild=hl.transform.GetChild(0).gameObject;
                     lineChild.GetComponent<Image>().sprite = particleLineSprite2;
                }
            });
            AudioManager.instance.PlayEFX(holyClip, true);

            float rotateDt=2;

            s.AppendCallback(() => {
                MiscUtil.SendFSMEvent(gameObject, "DRAW_FINISHED");
            });
            // SetRelative makes this one extra full turn from the current angle rather than a turn
            // to an absolute 360.
            s.Append(hexaRoot.transform.DOLocalRotate(new Vector3(0, 0, 360), rotateDt).SetRelative().SetEase(Ease.Linear));
            s.Join(hexaRoot.transform.DOScale(1.2f, rotateDt));
            s.Join(earth.DOFade(0, rotateDt));
            s.Join(poleLayer.GetComponent<CanvasGroup>().DOFade(0, rotateDt));
            // dog goes to center
            s.Join(dog.transform.DOLocalMove(Vector3.zero, 3f));
            s.Join(dog.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 3f));


            s.Append(peeText.DOFade(1, 2));


            s.AppendCallback(() => {
                MiscUtil.SendFSMEvent(gameObject, "PEE_TEXT_FINISHED");
            });


        }

        s.Play();
    }

    /// <summary>
    /// Always shrinks the dog to 0.4, then ends on the electric light, the shocked sprite and the
    /// restart button; it leaves index and canClick untouched.
    /// </summary>
    void BadPeeOnPole(PoleScript poleScript) {
        GameObject pole = poleScript.gameObject;
        GameObject poleAnchor = poleScript.poleAnchor;

        Sequence s = DOTween.Sequence();

        AdjustDogFace(poleScript);
        float dt = 1.3f;
        dog.GetComponent<Image>().sprite = dogSprite1;
        s.Append(dog.transform.DOMove(poleAnchor.transform.position, dt));
        int poleSignX = dog.transform.localScale.x > 0 ? 1 : -1;
        s.Join(dog.transform.DOScale(new Vector3(0.4f * poleSignX, 0.4f, 1), dt));

        // peeing
        s.AppendCallback(() => {
            dog.GetComponent<Image>().sprite = dogSprite2;
        });
        MiscUtil.GetRectTransform(dogPeeMask).sizeDelta = new Vector2(0, 85);
        s.Append(MiscUtil.GetRectTransform(dogPeeMask).DOSizeDelta(new Vector2(81, 85), 0.5f));

        s.AppendInterval(0.1f);
        s.AppendCallback(() => {
            MiscUtil.GetRectTransform(dogPeeMask).sizeDelta = new Vector2(0, 85);
            poleScript.elecLight.SetActive(true);
            dog.GetComponent<Image>().sprite = dogSprite3;
            AudioManager.instance.PlayEFX(elecClip, true);
            restartBtn.SetActive(true);
        });

    }

    /// <summary>
    /// Undoes a run so the sequence starts again from the first expected pole.
    /// </summary>
    public void RestartBtnClicked() {
        ResetHexaLines();
        index = 0;

        dog.GetComponent<Image>().sprite = dogSprite1;
        dog.transform.position = dogOriPosi;
        dog.transform.localScale = dogOriScale;

        canClick = true;
       
        restartBtn.SetActive(false);

        // lastPoleScript is null until a pole has been clicked, so the light, the sound stop and
        // the click sound only happen after a visit.
        if (lastPoleScript != null) {
           
            lastPoleScript.elecLight.SetActive(false);

            AudioManager.instance.efxSource.Stop();
            AudioManager.instance.PlayEFX(btnClickClip,false);
        }
        // Every child of poleLayer must carry a PoleScript, or GetComponent returns null here.
        for (int i = 0; i < poleLayer.transform.childCount; i++) {
            Transform child=poleLayer.transform.GetChild(i);
            PoleScript ps=child.GetComponent<PoleScript>();
            ps.peeMark.SetActive(false);
        }
    }
    /// <summary>
    /// Poles 0, 1 and 5 make the dog face positive x and all others negative x; only the sign
    /// changes, so an x scale of -0.4 becomes 0.4 for pole 1.
    /// </summary>
    public void AdjustDogFace(PoleScript poleScript) {
        // adjust dog facing
        int poleIndex = poleScript.index;
        int signX = 1;


        if (poleIndex == 0 || poleIndex == 1 || poleIndex == 5) {
            signX = 1;
        } else {
            signX = -1;
        }
        Vector3 originalDogScale = dog.transform.localScale;
        float signedScaleX = Mathf.Abs(originalDogScale.x) * signX;
        originalDogScale.x = signedScaleX;
        dog.transform.localScale = originalDogScale;
    }

}
