using UnityEngine.UI;

/// <summary>
/// A Button that tells other scripts its selection state (Pressed while it is held).
/// </summary>
public class MyButton : Button {

	public enum MySelectionState
	{
		Normal,
		Highlighted,
		Pressed,
		Disabled
	}

	public MySelectionState myCurrentSelectionState
	{
		get
		{
			switch (currentSelectionState)
			{
				case SelectionState.Pressed:
					return MySelectionState.Pressed;
				case SelectionState.Highlighted:
					return MySelectionState.Highlighted;
				case SelectionState.Disabled:
					return MySelectionState.Disabled;
				default:
					return MySelectionState.Normal;
			}
		}
	}
}
