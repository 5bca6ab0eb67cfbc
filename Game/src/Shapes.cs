/*
 * Builds the outline of a rounded rectangle that encloses a grid of cards, returned as an array of
 * vertices and built in one static buffer that every call reuses. GetRoundedRect writes the
 * top-right corner arc, an evenly spaced run of points across the top edge, the top-left arc and a
 * run down the left edge. It then appends a copy of all of those points turned half a turn about
 * the grid's centre, which closes the shape.
 */
using System.Collections.Generic;
using UnityEngine;

/// Shapes generator that returns a list of vertices for common bounding shapes.
/// Static class is basically just an organization point for the buffer and the method.
public static class Shapes
{
	/// <summary>
	/// Two quarter-circle arcs of radius 14, centred on (38, 38) and (-38, 38). Each arc lists its
	/// points counter-clockwise, in the order the outline walks them.
	/// </summary>
	private struct RoundedRectangle
	{
		public Vector3[] topRight;
		public Vector3[] topLeft;
	}

	private static RoundedRectangle roundedRect;
	/// <summary>
	/// Shared by every call and cleared at the start of each one, so callers get their result as a
	/// separate array from ToArray.
	/// </summary>
	private static List<Vector3> shapeBuffer;
	/// <summary>
	/// Distance between neighbouring card centres. Each extra card in a row or column moves the far
	/// corners out by this much.
	/// </summary>
	private static int cardSpacing;
	/// <summary>
	/// Upper limit on the gap between fill points along a straight edge.
	/// </summary>
	private static int maxPointSpacing;
	
	static Shapes()
	{
		shapeBuffer = new List<Vector3>(100);
		cardSpacing = 116;
		
		maxPointSpacing = 50;
		
		roundedRect = new RoundedRectangle{
			topRight = new Vector3[]{ 
					new Vector3(52, 38), 
					new Vector3(50.93f, 43.36f), 
					new Vector3(47.9f, 47.9f), 
					new Vector3(43.36f, 50.93f), 
					new Vector3(38, 52) },
				topLeft = new Vector3[]{
					new Vector3(-38, 52), 
					new Vector3(-43.36f, 50.93f), 
					new Vector3(-47.9f, 47.9f), 
					new Vector3(-50.93f, 43.36f), 
					new Vector3(-52, 38) } };
	}

	public static Vector3[] GetRoundedRect( int horizontalCardCount, int verticalCardCount )
	{
		shapeBuffer.Clear();
		
		Vector3 vertex = Vector3.zero;
		
		//Top points
		for(int p = 0; p < roundedRect.topRight.Length; p++)
		{
			vertex = roundedRect.topRight[p];
			// Example: with 3 cards across, x moves by 2 * 116 = 232, so the arc's first point
			// goes from (52, 38) to (284, 38) before the vertical shift.
			vertex.x += ( horizontalCardCount - 1 ) * cardSpacing;
			vertex.y += ( verticalCardCount - 1 ) * cardSpacing;
			shapeBuffer.Add(vertex);
		}
		
		//Top middle fill
		vertex = roundedRect.topLeft[0];
		vertex.y += ( verticalCardCount - 1 ) * cardSpacing;
		float farVal = shapeBuffer[shapeBuffer.Count-1].x;
		float distance = farVal - vertex.x;
		// Example: for 2 cards across, distance is (38 + 116) - (-38) = 192, and ceil(3.84) + 1
		// gives 5 points spaced 48 apart. With one or more cards, distance is at least 76, so
		// fillCount is at least 3 and the divisor below stays positive.
		int fillCount = Mathf.CeilToInt( (float)distance / maxPointSpacing ) + 1;
		for(int f = 0; f < fillCount; f++)
		{
			// Walks leftward from the top-right arc's end. f = 0 and f = fillCount - 1 fall
			// exactly on the last top-right point and on the first top-left point.
			vertex.x = farVal - ( distance * f / ( fillCount - 1 ) );
			shapeBuffer.Add(vertex);
		}
		
		//Top Left points
		for(int p = 0; p < roundedRect.topLeft.Length; p++)
		{
			vertex = roundedRect.topLeft[p];
			// The left-hand arc needs only the vertical shift, because the left side does not move
			// with the horizontal card count.
			vertex.y += ( verticalCardCount - 1 ) * cardSpacing;
			shapeBuffer.Add(vertex);
		}
		
		//Right side middle fill
		Vector3 flip = new Vector3(-1,-1,0);
		// Scaling (52, 38) by the flip gives (-52, -38). The run below goes down the left edge,
		// from the top-left arc's end to y = -38.
		vertex = Vector3.Scale( roundedRect.topRight[0], flip );
		farVal = shapeBuffer[shapeBuffer.Count-1].y;
		distance = farVal - vertex.y;
		fillCount = Mathf.CeilToInt( (float)distance / maxPointSpacing ) + 1;
		for(int f = 0; f < fillCount; f++)
		{
			vertex.y = farVal - ( distance * f / ( fillCount - 1 ) );
			shapeBuffer.Add(vertex);
		}
		
		//Right side points
		int topPointCount = shapeBuffer.Count;
		for(int p = 0; p < topPointCount; p++)
		{
			// Negating x and y and then adding the card offsets turns each point 180 degrees about
			// ((h - 1) * 58, (v - 1) * 58). A top-right point at (52 + offsetX, 38 + offsetY)
			// becomes (-52, -38), so the top-right arc becomes the bottom-left arc and the left
			// edge becomes the right edge.
			vertex = Vector3.Scale( shapeBuffer[p], flip );
			vertex.x += ( horizontalCardCount - 1 ) * cardSpacing;
			vertex.y += ( verticalCardCount - 1 ) * cardSpacing;
			shapeBuffer.Add(vertex);
		}
		
		return shapeBuffer.ToArray();
	}
}
