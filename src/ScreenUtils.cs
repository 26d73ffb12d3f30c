/*
 * Converts between pixel positions on a 1024 by 768 screen and world units. The screen centre sits
 * at the world origin, and one world unit spans 384 pixels. It also derives an object's z from its
 * screen height for layering, and tests whether points lie on screen.
 */
using UnityEngine;

class ScreenUtils
{
	public static int SCREEN_WIDTH = 1024;
	public static int SCREEN_HEIGHT = 768;
	public static int HALF_WIDTH = 512;
	public static int HALF_HEIGHT = 384;
	/// <summary>
	/// These pixel values are public and writable, and the conversions read them at call time. The
	/// two distance conversions are the exception: they use the private constant, fixed at 384.
	/// </summary>
	public static int NUM_PIXELS_PER_WORLD_UNIT = 384;

	private const int NUM_PIXELS_PER_WORLD_UNIT_CONST = 384;

	public static Vector3 ScreenToWorld(float screenX, float screenY)
	{
		// Example: screen (896, 384) gives world (1, 0), since (896 - 512) / 384 = 1 and 384 - 384
		// = 0.
		float deltax = screenX - HALF_WIDTH;
		float deltay = screenY - HALF_HEIGHT;
		float worldx = deltax / NUM_PIXELS_PER_WORLD_UNIT;
		float worldy = deltay / NUM_PIXELS_PER_WORLD_UNIT;
		return new Vector3(worldx, worldy, 0);
	}

	public static Vector3 ScreenToWorld(float screenX, float screenY, float z)
	{
		float deltax = screenX - HALF_WIDTH;
		float deltay = screenY - HALF_HEIGHT;
		float worldx = deltax / NUM_PIXELS_PER_WORLD_UNIT;
		float worldy = deltay / NUM_PIXELS_PER_WORLD_UNIT;
		return new Vector3(worldx, worldy, z);
	}

	public static float ScreenToWorldX(float screenX)
	{
		float deltax = screenX - HALF_WIDTH;
		return deltax / NUM_PIXELS_PER_WORLD_UNIT;
	}
	public static float ScreenToWorldY(float screenY)
	{
		float deltay = screenY - HALF_HEIGHT;
		return deltay / NUM_PIXELS_PER_WORLD_UNIT;
	}

	public static float WorldToScreenY(float worldY)
	{
		float tmpy = worldY * NUM_PIXELS_PER_WORLD_UNIT;
		// Inverse of ScreenToWorldY: world y 1 maps to 384 + 384 = 768.
		return tmpy + HALF_HEIGHT;
	}
	public static float WorldToScreenX(float worldX)
	{
		float tmpx = worldX * NUM_PIXELS_PER_WORLD_UNIT;
		return tmpx + HALF_WIDTH;
	}

	public static float ScreenDistanceToWorld(float dist)
	{
		return dist / NUM_PIXELS_PER_WORLD_UNIT_CONST;
	}

	public static float WorldDistanceToScreen(float dist)
	{
		return NUM_PIXELS_PER_WORLD_UNIT_CONST * dist;
	}

	public static Vector3 ScreenToWorld(Vector2 screen)
	{
		return ScreenToWorld(screen.x, screen.y);
	}
	
	public static float tk2dSizeToPixel(float size)
	{
		// Scales by the screen height, so 0.5 becomes 384 pixels.
		return SCREEN_HEIGHT * size;
	}

	public static bool IsWithinScreen(Vector2 screenPoint)
	{
		// Points on the edges count as inside, so x of 1024 or y of 768 passes.
		if (screenPoint.x < 0 || screenPoint.x > SCREEN_WIDTH || screenPoint.y < 0 || screenPoint.y > SCREEN_HEIGHT)
			return false;

		return true;
	}

	public static Vector2 WorldToScreen(Vector3 transform)
	{
		float inx = (transform.x * NUM_PIXELS_PER_WORLD_UNIT) + HALF_WIDTH;
		float iny = (transform.y * NUM_PIXELS_PER_WORLD_UNIT) + HALF_HEIGHT;
		return new Vector2(inx, iny);
	}

	public static Vector2 WorldToScreen(float worldx, float worldy)
	{
		float inx = (worldx * NUM_PIXELS_PER_WORLD_UNIT) + HALF_WIDTH;
		float iny = (worldy * NUM_PIXELS_PER_WORLD_UNIT) + HALF_HEIGHT;
		return new Vector2(inx, iny);
	}

	public static void AdjustLayeringForSprite(tk2dSprite sprite, float footing = 0f, float height = 0)
	{
		Vector3 localPosition = sprite.gameObject.transform.localPosition;

		if (height == 0)
		{
			// Extents are half the bounds in world units, and 768 is twice the 384 pixels per
			// unit. At that scale, this gives the sprite's full height in pixels.
			height = ScreenUtils.tk2dSizeToPixel(sprite.GetUntrimmedBounds().extents.y);
		}

		// The reference point sits half the height below the sprite's centre. Its z is a linear
		// function of that point's screen y, built from the GlobalVariables floor values.
		float screenY = WorldToScreenY(localPosition.y) - height / 2;

		localPosition.z = ((GlobalVariables.FLOORY - screenY) * GlobalVariables.Z_MULTIPLIER) + GlobalVariables.FLOORZ;
		localPosition.z *= -1;
		sprite.gameObject.transform.localPosition = localPosition;
	}

	public static void AdjustLayeringForSprite(GMSprite sprite, float footing = 0f, float height = 0f)
	{
		Vector3 localPosition = sprite.gameObject.transform.localPosition;

		if (height == 0f)
		{
			tk2dSpriteDefinition def = sprite.GetCurrentSpriteDef();
			// Pixel height of the current frame: the texture height times the vertical UV span
			// between corners 0 and 2.
			height = def.material.mainTexture.height * (def.uvs[2].y - def.uvs[0].y);
		}

		float screenY = WorldToScreenY(localPosition.y) - height / 2;

		localPosition.z = ((GlobalVariables.FLOORY - screenY) * GlobalVariables.Z_MULTIPLIER) + GlobalVariables.FLOORZ;
		localPosition.z *= -1;
		sprite.gameObject.transform.localPosition = localPosition;
	}

	public static void AdjustLayering(GameObject obj)
	{
		Vector3 localPosition = obj.transform.localPosition;
		float screenY = WorldToScreenY(localPosition.y);

		localPosition.z = ((GlobalVariables.FLOORY - screenY) * GlobalVariables.Z_MULTIPLIER) + GlobalVariables.FLOORZ;
		localPosition.z *= -1;
		obj.transform.localPosition = localPosition;
	}

	public static float GetAdjustedLayer(GameObject obj, float height = 0, float footing = 0f)
	{
		Vector3 localPosition = obj.transform.localPosition;
		// footing raises the reference screen y by that fraction of the height. A footing of 0.5
		// cancels the half-height drop, so the centre is used.
		localPosition.z = ((GlobalVariables.FLOORY - (WorldToScreenY(localPosition.y) - height / 2 + footing * height)) * GlobalVariables.Z_MULTIPLIER) + GlobalVariables.FLOORZ;
		localPosition.z *= -1;
		return localPosition.z;
	}

	public static float GetAdjustedLayer_VectorWorld(Vector3 pos, float height = 0)
	{
		pos.z = ((GlobalVariables.FLOORY - (WorldToScreenY(pos.y) - height / 2)) * GlobalVariables.Z_MULTIPLIER) + GlobalVariables.FLOORZ;
		pos.z *= -1;
		return pos.z;
	}

	public static bool InScreen(float screenX, float screenY)
	{
		bool inScreen = true;
		// Tests against the GlobalVariables screen size, not SCREEN_WIDTH and SCREEN_HEIGHT. Edges
		// count as inside.
		if (screenX < 0 || screenX > GlobalVariables.SCREENWIDTH)
			inScreen = false;

		if (screenY < 0 || screenY > GlobalVariables.SCREENHEIGHT)
			inScreen = false;

		return inScreen;
	}

    public static bool InScreen(int screenX, int screenY)
    {
        bool inScreen = true;
        if (screenX < 0 || screenX > GlobalVariables.SCREENWIDTH)
            inScreen = false;

        if (screenY < 0 || screenY > GlobalVariables.SCREENHEIGHT)
            inScreen = false;

        return inScreen;
    }
}
