/*
 * Defines plain holders for a matrix row and column, and for a position paired with an int grid.
 */
using UnityEngine;
using System.Collections;

internal class MatrixPostion
{
	public int m_row;
	public int m_col;
}

internal class PointAndMatrix
{
	public Vector3 m_position;
	public int [][]m_matrix = new int[8][];
	public ArrayList m_emptyEdges =new ArrayList();

	/// <summary>
	/// Rows stay null until this runs, and afterwards the grid is 8 rows of 11 zeros.
	/// </summary>
	public void Initialize()
	{
		for(int i=0;i<m_matrix.Length;++i)
		{
			m_matrix[i]= new int[11];
		}
	}
}
