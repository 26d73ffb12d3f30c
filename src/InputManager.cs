/*
 * Routes mouse move, press and release to handlers registered per input layer, as a lazily created
 * singleton. Every layer starts with PROCESS_BELOW_LAYERS. Dispatch order is the declaration order
 * of eInputLayers, not the order in which layers were pushed. Each layer's LayerControl decides
 * whether lower-priority layers also receive the event. UpdateControls is the per-frame entry
 * point, and PushLayer and PopLayer add and remove handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class InputManager
{
	/// <summary>
	/// Holds an entry for every layer from construction on. PopLayer leaves the entry in place, and
	/// each successful PushLayer overwrites it.
	/// </summary>
	private Dictionary<eInputLayers, LayerControl> _inputDictionary = new Dictionary<eInputLayers, LayerControl>();
	/// <summary>
	/// Dispatch priority, earliest enum value first; it is filled once in the constructor and never
	/// reordered.
	/// </summary>
	private List<eInputLayers> _inputPriorities = new List<eInputLayers>();
	
	/// <summary>
	/// Push order, read only by GetTopLayer, PrintLayers and GetLayerCount.
	/// </summary>
	private List<eInputLayers> _pushedLayers = new List<eInputLayers>();
	private Dictionary<eInputLayers, InputHandler> _pushedHandlers = new Dictionary<eInputLayers, InputHandler>();
	
	public InputManager()
	{
		foreach(eInputLayers layer in Enum.GetValues(typeof(eInputLayers)))
		{
			_inputDictionary.Add(layer, LayerControl.PROCESS_BELOW_LAYERS);
			_inputPriorities.Add(layer);
		}
		
	}
	
	// SINGLE INSTANCE
	private static InputManager SINGLE_INSTANCE = null;
    public static InputManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new InputManager();      
        }
        return SINGLE_INSTANCE;
    }
	
	// clears all layers
	public void ClearLayer()
	{
		_pushedHandlers.Clear();
		_pushedLayers.Clear();
	}
	
	public bool LayerExist(eInputLayers layer)
	{
		return _pushedHandlers.ContainsKey(layer);
	}
	
	public void PushLayer(eInputLayers layer, InputHandler handler, LayerControl acceptInput)
	{
		// Pushing a layer that is already pushed is ignored, keeping its first handler and
		// control; without this check the dictionary Add would throw.
		if( _pushedLayers.Contains(layer) )
			return;
		
		_inputDictionary[layer] = acceptInput;
		_pushedHandlers.Add(layer, handler);
		_pushedLayers.Add(layer);
	}
	
	public void PopLayer(eInputLayers layer)
	{
		if( _pushedHandlers.ContainsKey(layer) )
		{
			_pushedHandlers.Remove(layer);
			_pushedLayers.Remove(layer);
		}
	}
	
	/// <summary>
	/// Changes a layer's control without touching its handler, and also works for a layer that is
	/// not currently pushed, since every layer has an entry.
	/// </summary>
	public void UpdateLayer(eInputLayers layer, LayerControl acceptInput)
	{
		_inputDictionary[layer] = acceptInput;
	}
	
	public LayerControl GetLayerControl(eInputLayers layer)
	{
		if(_inputDictionary.ContainsKey(layer))
			return _inputDictionary[layer];
		
		return LayerControl.PROCESS_BELOW_LAYERS;
	}
	
	public void MouseDown()
	{
        // Reacts only on the frame the button goes down; handlers receive raw screen-space mouse
        // coordinates.
        if ( Input.GetButtonDown("Fire1") )
        {
            for(int i=0; i<_inputPriorities.Count; i++)
            {
                if(_pushedHandlers.ContainsKey(_inputPriorities[i]))
                {
					bool hit = _pushedHandlers[_inputPriorities[i]].MouseDown( Input.mousePosition.x, Input.mousePosition.y);
					// PROCESS_THIS_LAYER_ONLY stops the walk after this layer whether or not it was hit.
					// PROCESS_THIS_LAYER_IF_HIT stops only when its handler reports a hit.
					if(_inputDictionary[_inputPriorities[i]] == LayerControl.PROCESS_THIS_LAYER_ONLY ||
						((_inputDictionary[_inputPriorities[i]] == LayerControl.PROCESS_THIS_LAYER_IF_HIT) && hit == true))
					{
						break;
					}
                }
            }
        }
	}
	
	public void MouseUp()
	{
        if ( Input.GetButtonUp("Fire1") )
        {
            for (int i = 0; i < _inputPriorities.Count; i++)
            {
				if (_pushedHandlers.ContainsKey(_inputPriorities[i]))
                {
                    _pushedHandlers[_inputPriorities[i]].MouseUp(Input.mousePosition.x, Input.mousePosition.y);
					// Mouse up and move have no hit result, so only PROCESS_THIS_LAYER_ONLY blocks the lower
					// layers for these events.
					if (_inputDictionary[_inputPriorities[i]] == LayerControl.PROCESS_THIS_LAYER_ONLY)
					{
						break;
					}
                }
            }
        }
	}
	
	public void MouseMove()
	{
		 for(int i=0; i<_inputPriorities.Count; i++)
        {
            if(_pushedHandlers.ContainsKey(_inputPriorities[i]))
            {
                _pushedHandlers[_inputPriorities[i]].MouseMove( Input.mousePosition.x, Input.mousePosition.y);
				if(_inputDictionary[_inputPriorities[i]] == LayerControl.PROCESS_THIS_LAYER_ONLY)
				{
					break;
				}
            }
        }

	}
	
	public void UpdateControls()
	{
		// Within a frame, move is dispatched before press, and press before release.
		MouseMove();
        MouseDown();
        MouseUp();
	}
	
	public eInputLayers GetTopLayer()
	{
		// Returns the most recently pushed layer, or MAINGAME when no layer is pushed.
		if(_pushedLayers.Count > 0)
		{
			return _pushedLayers[_pushedLayers.Count-1];
		}
		
		return eInputLayers.MAINGAME;
	}
	
	public void PrintLayers()
	{
		string layerString = "INPUT LAYERS: ";
		
		foreach(eInputLayers layer in _pushedLayers)
		{
			layerString += layer.ToString() + ", ";
		}
		
		Debug.Log(layerString);
		
		foreach(eInputLayers layer in _pushedLayers)
		{
			layerString = layer.ToString() + ": " + GetLayerControl(layer).ToString() ;
			Debug.Log(layerString);
		}
		
	}
	
	public int GetLayerCount()
	{
		return _pushedLayers.Count;	
	}
	
}
