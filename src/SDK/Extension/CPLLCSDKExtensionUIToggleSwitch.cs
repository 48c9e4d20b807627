/*
 * Drives an on/off switch on a device page, with the state held in _state. The host's action,
 * registered by establishActions, reaches toggle, which ignores a value equal to the state and
 * otherwise calls setValue and then onValueChanged. Calls to setValue from code raise no callback.
 * setValue writes the state into the value property once it exists and, with hasSave, into the
 * stored attribute that retrieveAttributes reads back. hasSequence picks the action name, so it
 * must match when establishActions and createUI run, or the markup names an action that was not
 * registered.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A labelled on/off switch. With hasSave its value is kept as an attribute; a change from the
    /// host calls onValueChanged.
    /// </summary>
    public class CPLLCSDKExtensionUIToggleSwitch : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string atValue = "value";
        public const string prLabel = "label";
        public const string prEnabled = "enabled";
        public const string caToggle = "toggle";

        #endregion

        #region Constructors

        //! infoSuffix names the value property, sequenceSuffix the action when it is a sequence action
        public CPLLCSDKExtensionUIToggleSwitch(ICPLLCOwner owner, string type, int id, string infoSuffix, string sequenceSuffix)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_ToggleSwitch";
            _infoName = infoSuffix;
            _sequenceName = sequenceSuffix;
        }

        #endregion

        #region Properties

        public Action<bool> onValueChanged;

        public bool Value { get => _state; }
        public bool hasSequence { get => _hasSequence; set => _hasSequence = value; }
        public bool hasSave { get => _hasSave; set => _hasSave = value; }

        #endregion

        #region Event Callbacks

        public void establishAttributes(bool value)
        {
            // The attribute uses key(atValue), the same key that setValue and retrieveAttributes
            // use, and it exists only while hasSave is set.
            if (hasSave)
                Owner.nd.addBoolean(key(atValue), Type, Type + " is on", value, false, false);
        }

        public void retrieveAttributes()
        {
            // The saved value goes through setValue, so the property is refreshed but
            // onValueChanged is not raised.
            if (hasSave)
                setValue(Owner.nd.getBool(key(atValue)));
        }

        public override void establishProperties()
        {
            _label = addProperty<string>(prLabel);
            _enabled = addProperty<bool>(prEnabled);
            // The value property is named by infoSuffix and starts from the current state, so a
            // value set before this call is kept.
            _value = addProperty<bool>(_infoName);
            _value.Value = _state;
        }

        public override void establishActions()
        {
            removeAction(actionName);
            this.addSequenceAction<bool>(actionName, Type, Type, toggle);
        }

        private void toggle(bool value)
        {
            onConsole?.Invoke($"{Id}<{Type}> toggle: {value}, was {_state}");

            // Equal values stop here, so a repeated host action neither rewrites the property nor
            // raises onValueChanged.
            if (value == _state)
                return;

            setValue(value);
            onValueChanged?.Invoke(value);
        }

        public void setValue(bool value)
        {
            _state = value;

            if (_value != null)
                _value.Value = value;

            if (hasSave)
                Owner.nd.setBool(key(atValue), value);
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            return $"{CPLLCSDKUIX.pad(indent)}<toggleSwitch label=\"{key(prLabel)}\" value=\"{key(_infoName)}\" enabled=\"{key(prEnabled)}\" action=\"{key(actionName)}\"/>\n";
        }

        public void updateUI(bool visible, bool enabled)
        {
            if (_enabled != null)
                _enabled.Value = visible && enabled;
        }

        public void initializeUI(string label)
        {
            if (_label != null)
                _label.Value = label;
        }

        /// <summary>
        /// Example: with hasSequence false the action is "toggle", and with it true the action is
        /// the sequenceSuffix given to the constructor.
        /// </summary>
        private string actionName { get => hasSequence ? _sequenceName : caToggle; }

        #endregion

        #region Object Members

        private string _infoName;
        private string _sequenceName;
        private bool _state;
        private bool _hasSequence;
        private bool _hasSave;
        private SOLNOTECProperty<string> _label;
        private SOLNOTECProperty<bool> _enabled;
        private SOLNOTECProperty<bool> _value;

        #endregion
    }
}
