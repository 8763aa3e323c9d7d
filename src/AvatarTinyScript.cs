using UnityEngine;
using DG.Tweening;

public class AvatarTinyScript : MonoBehaviour
{
	public GameObject clickFrame;
	public GameObject coloredAvatar;
	public int colorIndex = -1;

	/// <summary>
	/// Passes itself to the DrawAvatarBig on this object's step, which handles the click.
	/// </summary>
	public void Clicked()
	{
		DrawAvatarBig drawScript = MiscUtil.GetStep (this.gameObject).GetComponent<DrawAvatarBig> ();
		drawScript.TinyAvatarClicked (this);
	}
		
	// Use this for initialization
	void Start ()
	{
		
	}
    
	// Update is called once per frame
	void Update ()
	{
        
	}
}
