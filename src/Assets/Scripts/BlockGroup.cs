/*
 * Component holding one block group's type, its solution and initial positions, animation
 * positions, empty edges and a moveable flag.
 */
using UnityEngine;
using System.Collections;

public class BlockGroup : MonoBehaviour
{
	public TGBlockGroupTypes m_type;
	public Vector3 m_solutionPosition;
	public Vector3 m_initialPosition;

	public ArrayList m_animationPositions = new ArrayList();
	public ArrayList m_emptyEdges = new ArrayList();
	public bool m_bMoveable = true;
	public int m_ComplexProyority;
}
