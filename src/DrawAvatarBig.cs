/*
 * Drives a two-phase painting exercise on a row of tiny avatars, plus a big face whose four parts
 * are counted separately. In sketch mode each avatar click fades the avatar in, plays a tone and
 * makes the brush trace it; after eight such clicks the class switches to color mode. In color
 * mode the player first picks a pigment circle, which makes the brush dip and stores
 * lastClickedCircle. The player then clicks an avatar, which is colored only if no other avatar
 * already holds that color index. Otherwise an error sound plays and two prompt frames shake.
 * Coordinates, colors and triggers reach the brush and the prompts through PlayMaker FSM variables
 * and events, and RefreshClickableState decides which avatars accept clicks.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class DrawAvatarBig : MonoBehaviour {
    public GameObject leftEye,rightEye,mouth,hair;
    public Sprite leftEyeSprite, rightEyeSprite, mouthSprite, hairSprite;

    public GameObject leftEyeArea, rightEyeArea, mouthArea, hairArea;
    public GameObject brush,brushHead;
    public AudioClip faceClickClip;

    public GameObject[] avatars;

    public AudioClip[] toneClips;
    public AudioClip circleClickClip;
    public AudioClip errorClip;

    public GameObject[] pigmentCircles;
    Color[] colors;

    public Sprite[] coloredSprits;
    public GameObject promptFrame1, promptFrame2, promptTextbox;

    public GameObject promptBtn;

    PigmentCircleScript lastClickedCircle;

    void Start () {

        InitTinyAvatars();
        InitPigment();
	}

    
    /// <summary>
    /// Avatar 0 starts fully visible with its click frame disabled; every other avatar is made
    /// transparent white until it is sketched.
    /// </summary>
    void InitTinyAvatars () {
        
        for (int i=0;i<avatars.Length;i++) {
            GameObject avatarGo = avatars[i];
            Color origColor = Color.white;
            origColor.a = 0;

            if (i!=0) {
                avatarGo.GetComponent<Image>().color = origColor;
            }
            else {
                avatarGo.GetComponent<Image>().color = Color.white;

                AvatarTinyScript avatar = avatarGo.GetComponent<AvatarTinyScript>();
                avatar.clickFrame.GetComponent<Click>().StopWorking();
                avatar.clickFrame.GetComponent<HoverShow>().StopWorking();
            }

        }
    }
    void InitPigment () {
        colors = new Color[] {
            new Color(51/255f, 181/255f, 179/255f,255/255f),
            new Color(181/255f, 51/255f, 53/255f),
            new Color(161/255f, 181/255f, 51/255f),
            new Color(51/255f,181/255f,97/255f),
            new Color(51/255f,181/255f,129/255f),
            new Color(51/255f,139/255f,181/255f),
            new Color(91/255f,51/255f,181/255f),
            new Color(232/255f,0/255f,111/255f),
            new Color(168/255f,51/255f,181/255f)
        };

        // colors has nine entries indexed by circle position, so there can be at most nine
        // circles; the tag holds that index for later lookups in colors and coloredSprits.
        for (int i=0;i<pigmentCircles.Length;i++) {
            GameObject circle = pigmentCircles[i];
            circle.GetComponent<Image>().color = colors[i]; 
            circle.MySetTag(i);
        }
    }
    
    void Update () {
	
	}

    /// <summary>
    /// Raised after each face-part click; FacePartDrawFinished sends ALL_FACE_PART_FINISHED only if
    /// this equals exactly 4 when a drawing finishes.
    /// </summary>
    int facePartClickecOunt = 0;
    public void FacePartClicked(int type) {
        DoPartClicked(type);
        facePartClickecOunt++;
    }
    public void FacePartDrawFinished() {
        if (facePartClickecOunt==4) {
            MiscUtil.SendFSMEvent(gameObject, "ALL_FACE_PART_FINISHED");
        }
    }

    /// <summary>
    /// Types 0 to 3 pick the left eye, right eye, mouth and hair; the chosen part gets its sprite,
    /// its click area is hidden, and the brush traces that area.
    /// </summary>
    public void DoPartClicked(int type) {
        GameObject area=null;
        if (type== 0) {
            leftEye.GetComponent<Image>().sprite = leftEyeSprite;
            area = leftEyeArea;
        } else if (type == 1) {
            rightEye.GetComponent<Image>().sprite = rightEyeSprite;
            area = rightEyeArea;
        } else if (type == 2) {
            mouth.GetComponent<Image>().sprite = mouthSprite;
            area = mouthArea;
        } else if (type == 3) {
            hair.GetComponent<Image>().sprite = hairSprite;
            area = hairArea;
        }

        if (area != null) {
            AudioManager.instance.PlayEFX(faceClickClip,true);
            area.SetActive(false);
            BrushPaint(area);
        }

        Debug.Log(area.GetRectTransform().rect);
        Debug.Log(area.GetRectTransform().rect.xMin);
    }

    /// <summary>
    /// Builds six world-space points that zigzag from the top-left corner down to the bottom-right
    /// in fifths of the height. For a rect with xMin -50, yMax 50 and size 100 by 100 the local
    /// points are (-50,50), (0,30), (-16.7,10), (16.7,-10), (0,-30) and (50,-50).
    /// </summary>
    void BrushPaint(GameObject go) {
        PlayMakerFSM brushFsm=brush.GetFSMByName ("Main");
      
        RectTransform rt=go.GetRectTransform ();
        Rect rect=rt.rect;
        float width = rect.width;
        float height = rect.height;
       
        Vector3 pt1 = rt.TransformPoint(rect.xMin, rect.yMax, 0);
        Vector3 pt2 = rt.TransformPoint(rect.xMin + width / 2, rect.yMax - height / 5, 0);
        Vector3 pt3 = rt.TransformPoint(rect.xMin + width / 3, rect.yMax - height / 5 * 2, 0);
        Vector3 pt4 = rt.TransformPoint(rect.xMin + width / 3 * 2, rect.yMax - height / 5 * 3, 0);
        Vector3 pt5 = rt.TransformPoint(rect.xMin + width / 2, rect.yMax - height / 5 * 4, 0);
        Vector3 pt6 = rt.TransformPoint(rect.xMin + width, rect.yMax - height/5*5, 0);

        // All six brush FSM variables are filled before PAINT is sent.
        brushFsm.Fsm.GetFsmVector3("pt1").Value = pt1;
        brushFsm.Fsm.GetFsmVector3("pt2").Value = pt2;
        brushFsm.Fsm.GetFsmVector3("pt3").Value = pt3;
        brushFsm.Fsm.GetFsmVector3("pt4").Value = pt4;
        brushFsm.Fsm.GetFsmVector3("pt5").Value = pt5;
        brushFsm.Fsm.GetFsmVector3("pt6").Value = pt6;
  
        MiscUtil.SendFSMEvent (brush, "PAINT");
        

    }

    /// <summary>
    /// Sets three local points on the circle: 60 units above its top edge, its pivot, and 15 units
    /// above the pivot. The brush color is taken from the circle's tag with alpha 0.4, and then DIP
    /// is sent.
    /// </summary>
    void BrushDip (GameObject circle) {
        PlayMakerFSM brushFsm = brush.GetFSMByName("Main");
       

        RectTransform rt = circle.GetRectTransform();
        Rect rect = rt.rect;
        
  
        Vector3 pt1 = rt.TransformPoint(0, rect.yMax+60, 0);
        Vector3 pt2 = rt.TransformPoint(0, 0, 0);
        Vector3 pt3 = rt.TransformPoint(0, 15, 0);

        brushFsm.Fsm.GetFsmVector3("pt1").Value = pt1;
        brushFsm.Fsm.GetFsmVector3("pt2").Value = pt2;
        brushFsm.Fsm.GetFsmVector3("pt3").Value = pt3;

        Color color = colors[circle.MyGetTag()];
        color.a = 0.4f;
        brushFsm.Fsm.GetFsmColor("color").Value = color;

        MiscUtil.SendFSMEvent(brush, "DIP");
    }

    int tonePlayedCount = 0;
    bool isSketchMode = true;
    int sketchPaintCount = 0;
    int colorPaintCount = 0;

    bool firstShowColorExists = true;
    bool firstClickedPigmentCircle = true;
    bool everShowPromptBtn = false;


    public void TinyAvatarClicked(AvatarTinyScript avatar) {
        GameObject clickFrame = avatar.clickFrame;

        if (isSketchMode) {
            // do sketch painting
            clickFrame.GetComponent<Click>().StopWorking();
            clickFrame.GetComponent<HoverShow>().StopWorking();

            avatar.gameObject.GetComponent<Image>().DOFade(1, 1);

            PlayTone();
            BrushPaint(avatar.gameObject);

            sketchPaintCount++;
            // The eighth sketch ends sketch mode for good, so every later avatar click goes to the
            // coloring branch.
            if (sketchPaintCount == 8) {
                MiscUtil.SendFSMEvent(gameObject, "ALL_SKETCH_FINISHED");
                isSketchMode = false;
            }

        } else { // do coloring painting
            // In color mode a click with no pigment selected does nothing.
            if (!lastClickedCircle) {
                return;
            }
            int pigmentIndex=lastClickedCircle.gameObject.MyGetTag();


            // Looks for another avatar that already holds this color; if several do, the last one
            // found is used for the prompt.
            bool sameColorExists = false;
            GameObject sameColorAvatar = null;
            for (int i=0;i<avatars.Length;i++) {
                GameObject avatarGo = avatars[i];
                AvatarTinyScript otherTinyAvatar = avatarGo.GetComponent<AvatarTinyScript>();
                if (otherTinyAvatar != avatar) {
                    
                    if (otherTinyAvatar.colorIndex == pigmentIndex) {
                        sameColorExists = true;
                        sameColorAvatar = avatarGo;
                    }
                }
            }

            // The brush paints and the sprite is set in both outcomes; on a clash the sprite is
            // faded out from full alpha instead of in.
            BrushPaint(avatar.gameObject);
            Image avatarImg = avatar.coloredAvatar.GetComponent<Image>();
            avatarImg.sprite = coloredSprits[pigmentIndex];

            if (!sameColorExists) {
                PlayTone();
                avatar.colorIndex = pigmentIndex;
                avatarImg.color = new Color(1, 1, 1, 0);
                avatarImg.DOFade(1, 1);
                colorPaintCount++;

                // Only the ninth distinct successful coloring sends COLOR_PAINT_FINISHED; clashes
                // never count.
                if (colorPaintCount == 9) {
                    MiscUtil.SendFSMEvent(gameObject, "COLOR_PAINT_FINISHED");
                }
            } else {
                AudioManager.instance.PlayEFX(errorClip, true);
                avatarImg.color = new Color(1, 1, 1, 1);
                avatarImg.DOFade(0, 1);
                ShowColorExistsPrompt(sameColorAvatar, avatar.gameObject);

                // When eight colorings have succeeded, the first clash after that shows promptBtn
                // 10 seconds later, and only once.
                if (colorPaintCount==8 && !everShowPromptBtn) {
                    everShowPromptBtn = true;
                    StartCoroutine(MiscUtil.DelaySeconds(10, () => {
                        MiscUtil.ShowUI(promptBtn, true);
                    }));
                }
            }
              

            // Each attempt uses up the selected pigment, so RefreshClickableState then disables
            // every avatar until the next circle is picked.
            lastClickedCircle.focusMark.SetActive(false);
            lastClickedCircle = null;

            RefreshClickableState();
        }

    }

    /// <summary>
    /// Moves the two prompt frames to the world positions of the clashing avatars and shakes both;
    /// the textbox is shown only the first time.
    /// </summary>
    void ShowColorExistsPrompt (GameObject sameAvatar, GameObject thisAvatar) {
        promptFrame1.GetFSMByName("FSM").Fsm.GetFsmVector3("wdPosi").Value = sameAvatar.transform.position;
        promptFrame2.GetFSMByName("FSM").Fsm.GetFsmVector3("wdPosi").Value = thisAvatar.transform.position;

        MiscUtil.SendFSMEvent(promptFrame1, "SHAKE");
        MiscUtil.SendFSMEvent(promptFrame2, "SHAKE");

        if (firstShowColorExists) {
            firstShowColorExists = false;
            promptTextbox.SetActive(true);

            MiscUtil.SendFSMEvent(promptTextbox, "SHOW");
        }
    }

    public void PigmentCircleClicked(PigmentCircleScript circle) {
        // Once the textbox has been shown, every later pigment pick asks it to hide.
        if (!firstShowColorExists) {
            MiscUtil.SendFSMEvent(promptTextbox, "NEED_HIDE");
        }

        AudioManager.instance.PlayEFX(circleClickClip, true);

        if (lastClickedCircle) {
            lastClickedCircle.focusMark.SetActive(false);
        }

        circle.focusMark.SetActive(true);
        lastClickedCircle = circle;
        BrushDip(circle.gameObject);

        RefreshClickableState();
    }
    /// <summary>
    /// An avatar accepts clicks only while a pigment is selected and its colorIndex is still below
    /// 0.
    /// </summary>
    public void RefreshClickableState() {
        for (int i = 0; i < avatars.Length; i++) {
            GameObject avatarGo = avatars[i];

            AvatarTinyScript avatar = avatarGo.GetComponent<AvatarTinyScript>();
            if (lastClickedCircle == null) {
                avatar.clickFrame.GetComponent<Click>().StopWorking();
                avatar.clickFrame.GetComponent<HoverShow>().StopWorking();

            } else {
            
                if (avatar.colorIndex >= 0) {
                    avatar.clickFrame.GetComponent<Click>().StopWorking();
                    avatar.clickFrame.GetComponent<HoverShow>().StopWorking();
                } else {
                    avatar.clickFrame.GetComponent<Click>().isWorking = true;
                    avatar.clickFrame.GetComponent<HoverShow>().isWorking = true;
                }
            }
        }
    }
    /// <summary>
    /// Tones cycle through 0, 1, 2, 2, 1, 0; for example the eighth call has count 7, 7 % 6 is 1,
    /// so toneClips[1] plays. toneClips needs at least three entries.
    /// </summary>
    void PlayTone () {
        int[] toneSeq = new int[] { 0, 1, 2, 2, 1, 0 };
        int playToneIndex = tonePlayedCount % toneSeq.Length;

        AudioManager.instance.PlayEFX(toneClips[toneSeq[playToneIndex]], true);
        tonePlayedCount++;

    }
}
