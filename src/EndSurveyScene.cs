/*
 * Builds the closing screen from three prefabs (title, message and button), parents them under
 * this object and fills their text from Language keys. All mouse input is routed to the button
 * alone, and pressing it quits the application.
 */
using UnityEngine;

public class EndSurveyScene : MonoBehaviour, InputHandler
{
    GMText _text;
    GMText _texttitle;
    Button _button;
    InputManager _inputManager;

    void Awake()
    {
        GameObject titleObject = (GameObject)Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/EndSurvey/text_endsurvey_title"));
        titleObject.transform.parent = this.gameObject.transform;
        _texttitle = titleObject.GetComponent<GMText>();
        _texttitle.SetText(Language.Get("END_SURVEY_TITLE"));

        GameObject textObject = (GameObject)Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/EndSurvey/text_endsurvey"));
        textObject.transform.parent = this.gameObject.transform;
        _text = textObject.GetComponent<GMText>();

        GameObject buttonobj = (GameObject)Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/EndSurvey/button_survey"));
        buttonobj.transform.parent = this.gameObject.transform;
        _button = buttonobj.GetComponent<Button>();
        _button.InitializeFromPrefab();
        _button._buttonPressedEvent = GoToSurvey;

        // A demo build wraps the thank-you text at 550 and relabels the button. Otherwise the
        // message is set unwrapped and the button keeps its prefab label.
        if (GlobalVariables.DEMO_BUILD)
        {
            _text.WrapText(Language.Get("THANKS_FOR_PLAYING"), 550);
            _button.SetText(Language.Get("END_DEMO_BUTTON"));
        }
        else
        {
            _text.SetText(Language.Get("END_SURVEY_MESSAGE"));
        }

        _inputManager = InputManager.GetInstance();
        // Pushing this layer lets the input manager call the MouseDown, MouseUp and MouseMove
        // methods below.
        _inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);

        AppManager.GetInstance().PlayBGM("mainmenu", true);
    }

    void Start()
    {

    }

    void Update()
    {
        _inputManager.UpdateControls();
    }

    public void GoToSurvey()
    {
        Application.Quit();
    }

    public bool MouseDown(float x, float y)
    {
        // The button's return value is passed back as this handler's result.
        return _button.MouseDown(x, y);
    }

    public void MouseMove(float x, float y)
    {
        _button.MouseMove(x, y);
    }

    public bool MouseUp(float x, float y)
    {
        return _button.MouseUp(x, y);
    }

    public void OnDisable()
    {
        // Clearing the layer stops the input manager from calling into this scene once it is
        // disabled.
        InputManager.GetInstance().ClearLayer();
    }
}
