/*
 * Stores one pixel width and height with a scale, and checks whether a resolution matches both
 * dimensions exactly.
 */
using UnityEngine;

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public int width;
	public int height;
	public float scale;

	public bool Match(int pixelWidth, int pixelHeight) {
		return pixelWidth == width && pixelHeight == height;
	}
}
