/*
 * Holds a 2x2 float matrix and multiplies a 2D vector by it or by its transpose, where m01 and m10
 * trade places.
 */
using UnityEngine;

public struct Matrix2x2
{
	public float m00;
	public float m01;
	public float m10;
	public float m11;
	
	public Matrix2x2(float x1, float y1, float x2, float y2)
	{
		this.m00 = x1; this.m01 = y1;
		this.m10 = x2; this.m11 = y2;
	}

	public Vector2 MultiplyPoint(Vector2 v)
	{
        return new Vector2(this.m00*v.x + this.m01*v.y, this.m10*v.x + this.m11*v.y);
    }

    public Vector2 MultiplyPointTranspose( Vector2 v)
	{
		return new Vector2(this.m00*v.x + this.m10*v.y, this.m01*v.x + this.m11*v.y);
	}
}
