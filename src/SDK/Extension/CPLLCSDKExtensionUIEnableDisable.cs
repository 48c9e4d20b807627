/*
 * Keeps a page's enabled state as a stored boolean and lets the host change it through an action.
 * establishAttributes declares the setting with true as its default, and retrieveAttributes reads
 * it back into the state and the state property. The enable action stores a new value and reports
 * it through onValueChanged. Until retrieveAttributes runs, the state is true.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// Enables or disables a page: an attribute that is kept, and an action that changes it.
    /// </summary>
    public class CPLLCSDKExtensionUIEnableDisable : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string atEnabled = "enabled";
        public const string prState = "state";
        public const string caEnable = "enable";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIEnableDisable(ICPLLCOwner owner, string type, int id)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_EnableDisable";
        }

        #endregion

        #region Properties

        public Action<bool> onValueChanged;

        public bool State { get => _state; }

        #endregion

        #region Event Callbacks

        public void establishAttributes()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing attributes.");

            // The name comes from key, so each page has its own setting, and it starts as enabled.
            Owner.nd.addBoolean(key(atEnabled), Type, "Enables the page", true, false, false);
        }

        public void retrieveAttributes()
        {
            _state = Owner.nd.getBool(key(atEnabled));

            onConsole?.Invoke($"{Id}<{Type}> retrieved attributes: state={_state}");

            if (_property != null)
                _property.Value = _state;
        }

        public override void establishProperties()
        {
            _property = addProperty<bool>(prState);
            _property.Value = _state;
        }

        public override void establishActions()
        {
            removeAction(caEnable);
            this.addSequenceAction<bool>(caEnable, Type, "Enable", setState);
        }

        private void setState(bool state)
        {
            onConsole?.Invoke($"{Id}<{Type}> setState: {state}, was {_state}");

            // Setting the same state again stores nothing and raises no onValueChanged.
            if (state == _state)
                return;

            // The new value is stored before the local state and the property change, and before
            // listeners hear of it.
            Owner.nd.setBool(key(atEnabled), state);

            _state = state;
            _property.Value = state;

            onValueChanged?.Invoke(state);
        }

        public override void initializeUI()
        {
            if (_property != null)
                _property.Value = _state;
        }

        #endregion

        #region Object Members

        private bool _state = true;
        private SOLNOTECProperty<bool> _property;

        #endregion
    }
}
