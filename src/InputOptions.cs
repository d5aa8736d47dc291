/*
 * Connects the input options page to the shared inputSettings object: mouse and controller
 * sensitivity sliders, mouse smoothing sliders, and toggles for inverted axis and smoothing, each
 * writing its value back as it changes. It also drives a Rewired ControlMapper found in the scene
 * by name, opening it, choosing whether it shows controller or mouse and keyboard bindings, and
 * closing it when this screen is disabled. While the mapper is open the options controller's
 * buttons are disabled, and the mapper's close event re-enables them and broadcasts a closed
 * message.
 */
using GALRANIA.Settings;
using Rewired;
using Rewired.Data;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Messages;

public class InputOptions : OptionsScreen
{
	#region Variables
	[Header("Option Elements")]
	public OptionsSlider mouseSensitivityX;
	public OptionsSlider mouseSensitivityY;
	public OptionsSlider smoothingX;
	public OptionsSlider smoothingY;
	public Toggle invertMouse;
	public Toggle smoothInput;
	public Toggle rawInput;
	public OptionsSlider controllerSensitivityX;
	public OptionsSlider controllerSensitivityY;
	private ControlMapper controlMapper;
	#endregion

	#region Methods
	protected override void AddOptionListeners()
	{
		mouseSensitivityX.slider.onValueChanged.AddListener(OnMouseXSensitivityChanged);
		mouseSensitivityY.slider.onValueChanged.AddListener(OnMouseYSensitivityChanged);
		smoothingX.Initialize(OnXSmoothingChanged);
		smoothingY.Initialize(OnYSmoothingChanged);
		invertMouse.onValueChanged.AddListener(OnInvertMouseChanged);
		smoothInput.onValueChanged.AddListener(OnSmoothMouseChanged);
		rawInput.onValueChanged.AddListener(OnRawInputChanged);
		controllerSensitivityX.slider.onValueChanged.AddListener(OnControllerXSensitivityChange);
		controllerSensitivityY.slider.onValueChanged.AddListener(OnControllerYSensitivityChange);
		// Needs an active object named ControlMapper in the scene when Start runs, because
		// GameObject.Find does not return inactive objects and the close event subscription
		// depends on this lookup.
		controlMapper = GameObject.Find("ControlMapper").GetComponent<ControlMapper>();
		controlMapper.ScreenClosedEvent += OnControlMapperClose;
	}

	protected override void GetOptionValues()
	{
		mouseSensitivityX.slider.value = inputSettings.mouseSensitivityX;
		mouseSensitivityY.slider.value = inputSettings.mouseSensitivityY;
		smoothingX.slider.value = inputSettings.mouseSmoothingX;
		smoothingY.slider.value = inputSettings.mouseSmoothingY;
		invertMouse.isOn = inputSettings.invertAxis;
		smoothInput.isOn = inputSettings.smoothingEnabled;
		controllerSensitivityX.slider.value = inputSettings.controllerSensitivityX;
		controllerSensitivityY.slider.value = inputSettings.controllerSensitivityY;
	}

	private void OnMouseXSensitivityChanged(float value)
	{
		inputSettings.mouseSensitivityX = value;
	}

	private void OnMouseYSensitivityChanged(float value)
	{
		inputSettings.mouseSensitivityY = value;
	}

	private void OnXSmoothingChanged(float value)
	{
		inputSettings.mouseSmoothingX = value;
	}

	private void OnYSmoothingChanged(float value)
	{
		inputSettings.mouseSmoothingY = value;
	}

	private void OnInvertMouseChanged(bool value)
	{
		inputSettings.invertAxis = value;
	}

	private void OnRawInputChanged(bool value)
	{

	}

	public void OnSmoothMouseChanged(bool value)
	{
		inputSettings.smoothingEnabled = value;
		// Smoothing amounts can only be edited while smoothing is on.
		smoothingX.slider.interactable = value;
		smoothingY.slider.interactable = value;
	}

	public void OnControllerXSensitivityChange(float value)
	{
		inputSettings.controllerSensitivityX = value;
	}

	public void OnControllerYSensitivityChange(float value)
	{
		inputSettings.controllerSensitivityY = value;
	}

	protected override void OnScreenDisabled()
	{
		base.OnScreenDisabled();
		if (controlMapper.isOpen)
		{
			controlMapper.Close(false);
		}
	}

	public void OpenControlMapper()
	{
		controlMapper.Open();
		// The buttons stay disabled until OnControlMapperClose runs from the mapper's
		// ScreenClosedEvent.
		optionsController.DisableButtons();
		Messenger.Broadcast(UIEvents.ControlMapperOpened);
	}

	public void OnControlMapperClose()
	{
		optionsController.EnableButtons();
		Messenger.Broadcast(UIEvents.ControlMapperClosed);
	}

	/// <summary>
	/// Shows only controller bindings; ShowMouseKeyboardOptions is the inverse, showing mouse and
	/// keyboard but not controllers.
	/// </summary>
	public void ShowControllerOptions()
	{
		controlMapper.showControllers = true;
		controlMapper.showMouse = false;
		controlMapper.showKeyboard = false;
	}

	public void ShowMouseKeyboardOptions()
	{
		controlMapper.showControllers = false;
		controlMapper.showMouse = true;
		controlMapper.showKeyboard = true;
	}
	#endregion
}
