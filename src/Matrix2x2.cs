/*
 * A 2x2 float matrix used to solve linear systems by explicit inverse. elements is indexed
 * [column,row], as the vector product and ToString show: x = e[0,0]·bx + e[1,0]·by.
 */
using UnityEngine;

public class Matrix2x2
{
	// coefs
	public float[,] elements = new float[2,2];
	
	public Matrix2x2 ()
	{		
	}
	
	// determinant
	public float GetDeterminant()
	{
		return elements[0,0] * elements[1,1] - elements[1,0] * elements[0,1];
	}
	
	/// <summary>
	/// Returns false and leaves inverse untouched when the determinant is exactly zero; otherwise
	/// it fills inverse with the adjugate over the determinant. Example: e00=2, e10=1, e01=1, e11=1
	/// gives determinant 1 and inverse e00=1, e10=-1, e01=-1, e11=2.
	/// </summary>
	public bool IsInversible(ref Matrix2x2 inverse)
	{
		// determinant
		float determinant = GetDeterminant();
		if(determinant == 0)
		{
			return false;
		}
		
		inverse = new Matrix2x2();
		inverse.elements[0, 0] = elements[1, 1] / determinant;
		inverse.elements[1, 0] = - elements[1,0] / determinant;
		inverse.elements[0, 1] = - elements[0,1] / determinant;
		inverse.elements[1,1] = elements[0,0] / determinant;
		return true;
	}
	
	/// <summary>
	/// Finds the solution with coeffs·solution = image; solution is assigned only on success.
	/// </summary>
	public static bool CanSolve(Matrix2x2 coeffs, Vector2 image, ref Vector2 solution)
	{
		Matrix2x2 inverse = new Matrix2x2();
		if(!coeffs.IsInversible(ref inverse))
		{	
			return false;
		}
		solution = inverse * image;
		return true;
	}	
	
	public override string ToString ()
	{
		return 	"((" + elements[0,0] + "," + elements[1,0] + 
			    "), ("+ elements[0,1] + "," + elements[1,1] + "))";
	}
	
	/// <summary>
	/// Each entry is a row of a times a column of b, under the [column,row] indexing.
	/// </summary>
	public static Matrix2x2 operator* (Matrix2x2 a, Matrix2x2 b)
	{	
		Matrix2x2 resultat = new Matrix2x2();
		resultat.elements[0, 0] = a.elements[0, 0] * b.elements[0, 0] + a.elements[1, 0] * b.elements[0, 1];
		resultat.elements[1, 0] = a.elements[0, 0] * b.elements[1, 0] + a.elements[1, 0] * b.elements[1, 1];
		resultat.elements[0, 1] = a.elements[0, 1] * b.elements[0, 0] + a.elements[1, 1] * b.elements[0, 1];
		resultat.elements[1, 1] = a.elements[0, 1] * b.elements[1, 0] + a.elements[1, 1] * b.elements[1, 1];
		return resultat;
	}
	
	public static Vector2 operator* (Matrix2x2 a, Vector2 b)
	{	
		Vector2 resultat = new Vector2();
		resultat.x = a.elements[0,0] * b.x + a.elements[1,0] * b.y;
		resultat.y = a.elements[0,1] * b.x + a.elements[1,1] * b.y;
		return resultat;
	}	
}
