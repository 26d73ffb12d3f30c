/// <summary>
/// How an input layer treats the layers below it.
/// </summary>
public enum LayerControl
{
	PROCESS_BELOW_LAYERS,
	PROCESS_THIS_LAYER_IF_HIT,
	PROCESS_THIS_LAYER_ONLY
}
