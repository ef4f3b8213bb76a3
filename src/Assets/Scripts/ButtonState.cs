using UnityEngine;

// Remembers that a button was touched down, so that touching up on it presses it.
public class ButtonState : MonoBehaviour
{
	public bool m_bPressed = false;

	public void TouchDown()
	{
		m_bPressed = true;
	}

	public void TouchUp()
	{
		m_bPressed = false;
	}
}
