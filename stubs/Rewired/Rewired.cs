// Stand-in for Rewired (Rewired, Rewired.UI.ControlMapper): players whose buttons and axes by action name come from an input state set by the host and tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public class PlayerHelper
        {
            private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            public PlayerHelper()
            {
                UnityPlayer.onReset += byId.Clear;
            }

            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!byId.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    byId.Add(playerId, player);
                }
                return player;
            }
        }

        public class ControllerHelper
        {
            // Set by the host or a test to stand for connected joysticks.
            public int joystickCount { get; set; }
        }
    }

    public class ActionElementMap
    {
        internal ControllerType controllerType;
        internal string actionName;

        public int actionId { get; internal set; }
        public KeyCode keyCode { get; internal set; }
    }

    // A change made with SetButton shows in the next frame the player loop runs (Time.frameCount + 1 at the call), as
    // Unity's Input stand-in does; Down and Up are true only in that frame.
    public class Player
    {
        private class ActionState
        {
            public bool held;
            public int downFrame = -1;
            public int upFrame = -1;
            public float axis;
            public ControllerType source;
        }

        private readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();

        public ControllerHelper controllers { get; } = new ControllerHelper();

        private ActionState Get(string action)
        {
            ActionState state;
            if (!actions.TryGetValue(action, out state))
            {
                state = new ActionState();
                actions.Add(action, state);
            }
            return state;
        }

        public void SetButton(string action, bool down, ControllerType source = ControllerType.Keyboard)
        {
            var state = Get(action);
            if (down != state.held)
            {
                state.held = down;
                state.source = source;
                if (down)
                {
                    state.downFrame = Time.frameCount + 1;
                }
                else
                {
                    state.upFrame = Time.frameCount + 1;
                }
            }
        }

        public void SetAxis(string action, float value, ControllerType source = ControllerType.Keyboard)
        {
            var state = Get(action);
            state.axis = value;
            state.source = source;
        }

        public bool GetButton(string action)
        {
            return Get(action).held;
        }

        public bool GetButtonDown(string action)
        {
            return Get(action).downFrame == Time.frameCount;
        }

        public bool GetButtonUp(string action)
        {
            return Get(action).upFrame == Time.frameCount;
        }

        // Seconds held, counted in unscaled frames since the press showed.
        public float GetButtonTimePressed(string action)
        {
            var state = Get(action);
            return state.held ? Math.Max(0, Time.frameCount - state.downFrame) * Time.unscaledDeltaTime : 0f;
        }

        public float GetAxis(string action)
        {
            return Get(action).axis;
        }

        public Vector2 GetAxis2D(string xAction, string yAction)
        {
            return new Vector2(GetAxis(xAction), GetAxis(yAction));
        }

        public Vector2 GetAxis2DRaw(string xAction, string yAction)
        {
            return GetAxis2D(xAction, yAction);
        }

        // True while the action is active and its last input came from that kind of controller.
        public bool IsCurrentInputSource(string action, ControllerType controllerType)
        {
            var state = Get(action);
            return (state.held || state.axis != 0f) && state.source == controllerType;
        }

        public class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();
        }

        // The button maps of Rewired's input data: empty until the host or a test adds what the boot scene's input manager holds.
        public class MapHelper
        {
            private readonly List<ActionElementMap> buttonMaps = new List<ActionElementMap>();

            public void AddButtonMap(ControllerType controllerType, string actionName, int actionId, KeyCode keyCode)
            {
                buttonMaps.Add(new ActionElementMap { controllerType = controllerType, actionName = actionName, actionId = actionId, keyCode = keyCode });
            }

            public IEnumerable<ActionElementMap> ButtonMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                return buttonMaps.FindAll(m => m.controllerType == controllerType && m.actionName == actionName);
            }
        }
    }
}

namespace Rewired.UI.ControlMapper
{
    // The rebinding screen: no UI, only its open state and close event.
    public class ControlMapper : MonoBehaviour
    {
        public bool showControllers { get; set; }
        public bool showMouse { get; set; }
        public bool showKeyboard { get; set; }
        public bool isOpen { get; private set; }

        public event Action ScreenClosedEvent;

        public void Open()
        {
            isOpen = true;
        }

        public void Close(bool save)
        {
            if (isOpen)
            {
                isOpen = false;
                ScreenClosedEvent?.Invoke();
            }
        }
    }
}

namespace Rewired.Data
{
}

namespace Rewired.Demos
{
}

namespace Rewired.Integration.UnityUI
{
}

namespace Rewired.ComponentControls.Effects
{
}
