/// <summary>
/// One page of a help panel: the image (collection under SpriteCollections/Help and sprite name)
/// and the language key of its text.
/// </summary>
public class HelpNode
{
	public string _collection;
	public string _image;
	public string _textID;
}
