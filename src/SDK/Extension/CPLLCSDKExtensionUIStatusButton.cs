/*
 * Shows four texts through page properties (label, status, icon and button text) and turns a press
 * from the host into a callback and, when hasEvent is on, an event. The texts live in an array
 * until establishProperties creates the properties; showStatus then copies them across, so
 * setStatus may run before or after that step. createUI writes markup whose icon, action and
 * navigate parts depend on the appearance given to the constructor.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A button that shows a label, a status, an icon and a button text. A press from the host
    /// calls onButtonPressed; with navigation, the page then shows the named alert.
    /// </summary>
    public class CPLLCSDKExtensionUIStatusButton : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string prLabel = "label";
        public const string prStatus = "status";
        public const string prIcon = "icon";
        public const string prButton = "button";
        public const string caPress = "press";
        public const string evPressed = "pressed";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIStatusButton(ICPLLCOwner owner, string type, int id, CPLLCSDKUIXButton appearance)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_StatusButton";
            // Without an appearance a default CPLLCSDKUIXButton is used, so Value is never null.
            _value = appearance ?? new CPLLCSDKUIXButton();
        }

        #endregion

        #region Properties

        public Action onButtonPressed;

        public CPLLCSDKUIXButton Value { get => _value; }
        public bool hasSequence { get => _hasSequence; set => _hasSequence = value; }
        //! initializeUI keeps the texts already set instead of clearing them
        public bool keepStatus { get => _keepStatus; set => _keepStatus = value; }

        #endregion

        #region Event Callbacks

        public override void establishProperties()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing properties.");

            _label = addProperty<string>(prLabel);
            _status = addProperty<string>(prStatus);
            _icon = addProperty<string>(prIcon);
            _button = addProperty<string>(prButton);

            showStatus();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing actions.");

            removeAction(caPress);
            // The action's label is the first text at the time of this call; a later setStatus
            // does not change what was passed here.
            this.addSequenceAction<string>(caPress, _texts[0], "Press", press);
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing events: hasEvent={hasEvent}");

            // The old event is removed even when hasEvent is off, so turning it off and running
            // establishEvents again drops the event.
            SOLNOTECEvent.Remove(Owner, key(evPressed));

            if (hasEvent)
                Owner.Events[key(evPressed)] = new SOLNOTECEvent(Owner, key(evPressed), Type, true);
        }

        private void press(string value)
        {
            onConsole?.Invoke($"{Id}<{Type}> pressed.");

            // The callback runs before the event, and the value sent by the host is not used.
            onButtonPressed?.Invoke();

            if (Owner.Events.TryGetValue(key(evPressed), out var pressed))
                pressed.Trigger();
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke($"{Id}<{Type}> creating UI: indent={indent}");

            string text = $"{CPLLCSDKUIX.pad(indent)}<statusButton id=\"{Prefix}{Id}\" label=\"{key(prLabel)}\" status=\"{key(prStatus)}\" button=\"{key(prButton)}\"";

            // The appearance flags choose the optional attributes. Without hasAction the markup
            // names no press action, though establishActions still registers one.
            if (Value.hasStatusIcon)
                text += $" icon=\"{key(prIcon)}\"";

            if (Value.hasAction)
                text += $" action=\"{key(caPress)}\"";

            if (Value.hasNavigation)
                text += $" navigate=\"{CPLLCSDKUIX.escape(Value.navigation)}\"";

            return text + "/>\n";
        }

        public void setStatus(string label, string status, string icon, string button)
        {
            onConsole?.Invoke($"{Id}<{Type}> setStatus: label={label}, status={status}, icon={icon}, button={button}");

            // Null texts become empty, and a new array replaces the old one, so all four texts are
            // set on each call.
            _texts = new[] { label ?? string.Empty, status ?? string.Empty, icon ?? string.Empty, button ?? string.Empty };

            showStatus();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{Id}<{Type}> initializing UI: keepStatus={keepStatus}");

            // Unless keepStatus is set, all four texts are blanked, so a status set before
            // initializeUI is lost.
            if (!keepStatus)
                _texts = new[] { string.Empty, string.Empty, string.Empty, string.Empty };

            showStatus();
        }

        private void showStatus()
        {
            // The texts are kept until the properties exist, so a status set earlier still shows.
            if (_label == null)
                return;

            _label.Value = _texts[0];
            _status.Value = _texts[1];
            _icon.Value = _texts[2];
            _button.Value = _texts[3];
        }

        #endregion

        #region Object Members

        private CPLLCSDKUIXButton _value;
        private bool _hasSequence;
        private bool _keepStatus;
        /// <summary>
        /// The order is label, status, icon, button, matching the indexes 0 to 3 that showStatus
        /// reads.
        /// </summary>
        private string[] _texts = { string.Empty, string.Empty, string.Empty, string.Empty };
        private SOLNOTECProperty<string> _label;
        private SOLNOTECProperty<string> _status;
        private SOLNOTECProperty<string> _icon;
        private SOLNOTECProperty<string> _button;

        #endregion
    }
}
