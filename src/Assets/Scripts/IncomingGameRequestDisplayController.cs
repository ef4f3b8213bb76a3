using UnityEngine;

// The display of an incoming game invitation.
public class IncomingGameRequestDisplayController : MonoBehaviour
{
	public TextMesh m_name;
}
