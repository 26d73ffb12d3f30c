/*
 * Shows the help screen. It marks the current scene as HELP, registers itself on the main-game
 * input layer and passes every mouse event to the HelpManager singleton. Update only polls input,
 * and OnDisable destroys the manager and removes the layer.
 */
using UnityEngine;

public class HelpScene : MonoBehaviour, InputHandler
{
    InputManager _inputManager;
    HelpManager _helpManager;

    void Awake()
    {
        LevelManager.GetInstance()._currentScene = SceneType.HELP;
        _inputManager = InputManager.GetInstance();
        // Existing layer content is cleared before this scene pushes its own.
        _inputManager.ClearLayer();
        _inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
        AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);

        _helpManager = HelpManager.GetInstance();
        
    }
    
    void Update()
    {
        _inputManager.UpdateControls();
    }

    void OnDisable()
    {
        // After this, _helpManager is null, so the mouse handlers must not run once the scene is
        // disabled.
        _helpManager.Destroy();
        _helpManager = null;

        _inputManager.PopLayer(eInputLayers.MAINGAME);
        _inputManager.ClearLayer();
    }

    public bool MouseDown(float x, float y)
    {
        _helpManager.MouseDown(x, y);
        // Always returns false, whatever the help manager did with the press.
        return false;
    }

    public bool MouseUp(float x, float y)
    {
        _helpManager.MouseUp(x, y);
        return false;
    }

    public void MouseMove(float x, float y)
    {
        _helpManager.MouseMove(x, y);
    }
}
