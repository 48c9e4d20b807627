using System;
using System.ComponentModel;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// Base of the page controls. A control registers its properties and actions with the owner
    /// under names made unique by its prefix and id, and gives its markup in createUI.
    /// </summary>
    public class CPLLCSDKExtensionUIBase
    {
        #region Construction

        protected void onConstruct(ICPLLCOwner owner, string type, int id)
        {
            _owner = owner;
            _type = type;
            _id = id;
        }

        #endregion

        #region Properties

        public Action<string> onConsole;
        public Action<string, Exception> onException;

        public ICPLLCOwner Owner { get => _owner; }
        public int Id { get => _id; }
        public string Type { get => _type; }
        public string Prefix { get => _prefix; set => _prefix = value; }
        public bool hasAction { get => _hasAction; set => _hasAction = value; }
        public bool hasEvent { get => _hasEvent; set => _hasEvent = value; }
        public bool hasVisible { get => _hasVisible; set => _hasVisible = value; }
        public bool hasEnable { get => _hasEnable; set => _hasEnable = value; }
        //! True once linked, so that input from the host is handled
        public bool isActive { get => _isActive; }

        #endregion

        #region Event Callbacks

        public virtual void Dispose()
        {
            _isActive = false;
        }

        public virtual void Link(Boolean isTesting = false)
        {
            _isActive = true;
        }

        public virtual void establishProperties() { }

        public virtual void establishActions() { }

        public virtual void establishEvents() { }

        public virtual string createUI(int indent = 12)
        {
            return string.Empty;
        }

        public virtual void initializeUI() { }

        #endregion

        #region Owner Entries

        //! The name a property, action or event of this control has with the owner
        public string key(string name)
        {
            return $"{Prefix}{Id}.{name}";
        }

        public SOLNOTECProperty<T> addProperty<T>(string name)
        {
            var property = new SOLNOTECProperty<T>(_owner, key(name), null, null, null, null, false, true, false, null, null, null, null, null);

            _owner.Properties[key(name)] = property;

            return property;
        }

        public void removeProperty(string name)
        {
            _owner.Properties.Remove(key(name));
        }

        //! The host's value arrives as text and is converted to T; values names the property that lists the choices
        public void addSequenceAction<T>(string name, string label, string description, Action<T> handler, object parameters = null, object defaultValue = null, string values = null)
        {
            _owner.Actions[key(name)] = (text) =>
            {
                try
                {
                    handler((T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text ?? string.Empty));
                }
                catch (Exception e) { onException?.Invoke($"{Id}<{Type}> action {name}", e); }
            };
        }

        public void removeAction(string name)
        {
            _owner.Actions.Remove(key(name));
        }

        #endregion

        #region Object Members

        private ICPLLCOwner _owner;
        private string _type = string.Empty;
        private int _id;
        private string _prefix = "SOLNOTEC_WLED_";
        private bool _hasAction;
        private bool _hasEvent;
        private bool _hasVisible = true;
        private bool _hasEnable = true;
        private bool _isActive;

        #endregion
    }
}
