/*
 * Wraps a tk2d text mesh with screen-space positioning, text setting and layout helpers. Positions
 * go through ScreenUtils, so callers work in screen units while the transform holds world units.
 * Every text change ends in Commit so the mesh is rebuilt. The wrapping methods measure each word
 * with GetMeshDimensionsForString and insert line breaks against a width kept in _width (screen
 * units), while _startingBounds (world units) drives shrink-to-fit and the dynamic wrap width.
 */
using UnityEngine;
using System;

/// <summary>
/// Text class for easy development
/// </summary>
public class GMText : tk2dTextMesh
{
	public float _width = 200;
	public float _height = 500;
	public Vector3 _startingBounds = Vector3.one;
	
	public void SetPosition(Vector2 screenPosition)
	{
		// The current depth is passed back negated, because the three-argument overload negates z
		// again; a local z of -5 goes in as 5 and comes back as -5.
		SetPosition(screenPosition.x, screenPosition.y, transform.localPosition.z*-1f);
	}
	
	public void SetPosition(float x, float y)
	{
		SetPosition(x, y, transform.localPosition.z*-1f);
	}
	
	public void SetPosition(float x, float y, float z)
	{
		// Callers give depth as a positive layer value, so a layer of 5 ends up at local z -5.
		z *= -1f;
		transform.localPosition = ScreenUtils.ScreenToWorld(x, y, z);
	}
	
	public Vector2 GetPosition()
	{
		return ScreenUtils.WorldToScreen(transform.localPosition);
	}
	
	public void SetText(string newText)
	{
		text = newText;
		Commit();
	}
	
	public void SetTextScaled(string newText)
	{
		text = newText;
		// Scaling happens before Commit so the new text is fitted before it is shown.
		ScaleXToFitBounds();
		Commit();
	}
	
	public string GetText()
	{
		return text;
	}
	
	public void SetScale(float scaleValue)
	{
		transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
	}
	
	public void ScaleXToFitBounds()
	{
		// Resetting to 1 first lets a shorter string grow back to full size. The fit only ever
		// shrinks: with bounds x 2 and a text width of 4 the scale is 0.5, while a text width of 1
		// gives 2, which is skipped, so the scale stays 1.
		SetScale(1f);
		Vector2 dimensions = GetMeshDimensionsForString(text);
		
		float scale = _startingBounds.x / dimensions.x;
		if(scale < 1f)
		{
			SetScale(scale);
		}
	}
	
	public void LocalizeText()
	{
		// The current text is used as the lookup key and is then replaced by its translation, so
		// calling this a second time looks up the translated string as a key.
		string key = text;
		SetText(Language.Get(key));
	}
	
	public void SetVisible(bool val)
	{
		this.gameObject.SetActiveRecursively(val);
	}
	
	public bool IsVisible()
	{
		return gameObject.active;
	}
	
	public void WrapTextDynamic(string textString)
	{
		Vector2 textDimension = GetMeshDimensionsForString(textString);
		
		// maxLines is how many text heights fit in the bounds height, and numLines is how many
		// full-width lines the string needs.
		int maxLines = Mathf.Abs((int)Mathf.Floor(_startingBounds.y/textDimension.y));
		int numLines = (int)Mathf.Ceil(textDimension.x/_startingBounds.x);
		
		// Example with bounds (4, 3): a string measuring (6, 1) gives maxLines 3 and numLines 2,
		// so the width becomes 4*2/3 = 2.67; the check below then raises it to 3.
		float dynamicBoundsTextAreaX = _startingBounds.x;
		if(numLines < maxLines)
		{
			dynamicBoundsTextAreaX *= (float)numLines/maxLines;
		}
		
		if(dynamicBoundsTextAreaX < _startingBounds.y) // If DynX is too small, set it to the _startingBounds height
		{
			dynamicBoundsTextAreaX = _startingBounds.y;
		}
		
		// _width is in screen units, and WrapText converts it back to world units.
		_width = ScreenUtils.WorldDistanceToScreen(dynamicBoundsTextAreaX);
		
		WrapText(textString);
	}
	public void WrapTextFromBounds(string textString)
	{
		_width = ScreenUtils.WorldDistanceToScreen(_startingBounds.x);
		WrapText(textString);
	}
	
	public void WrapText(string textString, float width, float height)
	{
		_width = width;
		_height = height;
		WrapText(textString);
	}
	
	public void WrapText(string textString, float width)
	{
		_width = width;
		WrapText(textString);	
	}
	
	public void WrapText(string textString)
	{
		// Splitting is on single spaces, so two spaces in a row produce an empty word. Each word
		// keeps a trailing space in the output, including the last one.
		string[] words = textString.Split(' ');
		float[] wordLengths = new float[words.Length];
		
		float spaceLength = GetMeshDimensionsForString(" ").x;
		float boundsLength = ScreenUtils.ScreenDistanceToWorld(_width);
		
		float lineLength = 0;
		string setText = string.Empty;
		
		string currentLine = string.Empty;
		string currentWord = string.Empty;
		for(int i = 0; i < words.Length; i++)
		{
			wordLengths[i] = GetMeshDimensionsForString(words[i]).x;
			
			float newLineLength = lineLength + wordLengths[i];
			
			// A word fits only when the line stays strictly below the bound. Example with bound
			// 10, space 1 and three words of width 4: the first gives a line length of 5, the
			// second 9 < 10 (line length 10), and the third 14 goes to a new line unless
			// re-measuring the whole line gives less than 10.
			bool isBelow = (newLineLength < boundsLength);
			
			if(!isBelow) // Test if it has word wrap continuation (will move to the next line too)
			{
				currentWord = currentLine + words[i];
				newLineLength = GetMeshDimensionsForString(currentWord).x;
				isBelow = (newLineLength < boundsLength);
			}
			
			if(isBelow) // IsLineLength is below bounds.x, continue same line
			{
				setText += words[i]+ " ";
				lineLength = newLineLength + spaceLength;
				currentLine += (words[i] + " ");
			}
			else // Create next line
			{
				// The first word never gets a leading newline, so a single word wider than the
				// bound still stands alone on the first line.
				setText += (i > 0 ? "\n" : "") + words[i] + " ";
				// The new line's running length starts from this word alone.
				lineLength = wordLengths[i] + spaceLength;
				currentLine = words[i] + " ";
			}
		}
		
		SetText(setText);
	}
	
	public GameObject GetGameObject()
	{
		return this.gameObject;
	}
}
