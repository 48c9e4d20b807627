/*
 * Offers a list of texts to choose from on the page and passes the host's choice on. setAvailable
 * fills the list before establishProperties publishes it as the choices property and before
 * establishEvents creates one event per entry. The select action, named by SequenceName or else
 * "select", reports the chosen text through onValueChanged and, when the text matches an entry,
 * triggers that entry's event. The label, value and enabled properties exist only after
 * establishProperties, so setValue, updateUI and initializeUI only keep the text before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A labelled choice of texts. A choice from the host calls onValueChanged with its text;
    /// with choice events, each choice also raises an event of its own.
    /// </summary>
    public class CPLLCSDKExtensionUIDropDown : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string prLabel = "label";
        public const string prValue = "value";
        public const string prChoices = "choices";
        public const string prEnabled = "enabled";
        public const string caSelect = "select";
        public const string evChoice = "choice";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIDropDown(ICPLLCOwner owner, string type, int id, CPLLCSDKDeviceSettings settings)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_DropDown";
        }

        #endregion

        #region Properties

        public Action<string> onValueChanged;

        //! The name of the action that makes a choice, also in sequences
        public string SequenceName { get => _sequenceName; set => _sequenceName = value; }
        public bool hasChoiceEvents { get => _hasChoiceEvents; set => _hasChoiceEvents = value; }
        public bool hasSave { get => _hasSave; set => _hasSave = value; }

        #endregion

        #region Event Callbacks

        public void setAvailable(IEnumerable<string> values)
        {
            _choices = (values ?? Enumerable.Empty<string>()).ToList();
        }

        public override void establishProperties()
        {
            _label = addProperty<string>(prLabel);
            _value = addProperty<string>(prValue);
            _enabled = addProperty<bool>(prEnabled);
            // The choices are copied into the property at this point. A later setAvailable changes
            // the list used by select and establishEvents, but not this property until
            // establishProperties runs again.
            addProperty<IEnumerable<DriverEntityAvailableValue>>(prChoices).Value = _choices.Select(item => new DriverEntityAvailableValue() { Value = item }).ToList();
            // Uses Type as the label and shows whatever value text has been set so far.
            initializeUI(Type);
        }

        public override void establishActions()
        {
            removeAction(actionName);
            this.addSequenceAction<string>(actionName, Type, Type, select, null, null, prChoices);
        }

        public override void establishEvents()
        {
            for (int i = 0; i < _choices.Count; i++)
            {
                // Each index's event is removed whatever hasChoiceEvents says, so turning it off
                // and running establishEvents again drops the events; only indexes below the
                // current count are touched, with names such as SOLNOTEC_WLED_DropDown2.choice0.
                SOLNOTECEvent.Remove(Owner, key(evChoice + i));

                if (hasChoiceEvents)
                    Owner.Events[key(evChoice + i)] = new SOLNOTECEvent(Owner, key(evChoice + i), _choices[i], true);
            }
        }

        private void select(string value)
        {
            onConsole?.Invoke($"{Id}<{Type}> select: {value}, active={isActive}");

            // The match ignores case and spaces around the value, so " RED " finds Red at its
            // index.
            int index = _choices.FindIndex(item => string.Equals(item, value?.Trim(), StringComparison.OrdinalIgnoreCase));

            // The raw value is passed on, not the matched entry, and it is passed even when
            // nothing matches.
            onValueChanged?.Invoke(value);

            // An event fires only if the owner holds one under that index's key, which
            // establishEvents adds only with hasChoiceEvents on.
            if (index >= 0 && Owner.Events.TryGetValue(key(evChoice + index), out var chosen))
                chosen.Trigger();
        }

        public void setValue(string value)
        {
            _text = value ?? string.Empty;

            if (_value != null)
                _value.Value = _text;
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            return $"{CPLLCSDKUIX.pad(indent)}<dropDown label=\"{key(prLabel)}\" value=\"{key(prValue)}\" choices=\"{key(prChoices)}\" enabled=\"{key(prEnabled)}\" action=\"{key(actionName)}\"/>\n";
        }

        public void updateUI(bool visible, bool enabled)
        {
            if (_enabled != null)
                _enabled.Value = visible && enabled;
        }

        public void initializeUI(string label)
        {
            // Before establishProperties the label is null; returning here also covers _value,
            // which is created in the same step.
            if (_label == null)
                return;

            _label.Value = label;
            _value.Value = _text;
        }

        /// <summary>
        /// An empty or null SequenceName falls back to "select". createUI and establishActions both
        /// read this, so the markup and the registered action use the same name.
        /// </summary>
        private string actionName { get => string.IsNullOrEmpty(SequenceName) ? caSelect : SequenceName; }

        #endregion

        #region Object Members

        private List<string> _choices = new List<string>();
        private string _text = string.Empty;
        private string _sequenceName = string.Empty;
        private bool _hasChoiceEvents;
        private bool _hasSave;
        private SOLNOTECProperty<string> _label;
        private SOLNOTECProperty<string> _value;
        private SOLNOTECProperty<bool> _enabled;

        #endregion
    }
}
