/*
 * Five seconds after Start, this dialog component plays FreeHintsScreenAnimation2 on m_dialog's
 * legacy animation component.
 */
using UnityEngine;

public class FreeHintsEarnedScreenController : MonoBehaviour 
{
	public TextMesh m_numberOfHintsEarnedTM;
	
	public TextMesh m_reasonLine1TM;
	public TextMesh m_reasonLine2TM;
	
	public TextMesh m_totalNumberHintsTM;
	
	public GameObject m_dialog;
	
	void Start()
	{
		Invoke("RemoveFreeHintsEarnedDialog",5.0f);
	}
	
	void RemoveFreeHintsEarnedDialog()
	{
		m_dialog.animation.Play("FreeHintsScreenAnimation2");
	}
}
